/*
 * A spear goblin that watches 256 px in the direction it faces. When it sees the hero while on the
 * ground, it plays a drop animation and then charges at 2 px per update. The charge stops at a
 * wall or ledge, 128 px past the hero, or back at its start point when returning home. After a
 * charge it waits out a delay, and it walks home if it ends up more than 20 px from its spawn X.
 * The spear hitbox is rebuilt for each state in CalculateCollisionBounds and checked against the
 * hero every Update.
 */
using MelneTia.Engine.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.Enemies {
    class Goblin : Enemy {
        /// <summary>
        /// Counts down in idle to a floor of -10 and is set to 120 after each charge. It must be at
        /// 0 or below to attack, and at -10 or below to return home, so it takes 120 and 130
        /// updates respectively.
        /// </summary>
        private int _attackDelay = 0;
        private Rectangle _spearBounds = new Rectangle();
        /// <summary>
        /// Whether the current charge chases the hero or returns to the spawn point. This decides
        /// where the charge stops and which way the goblin faces afterwards.
        /// </summary>
        private bool _attackingHero;
        private Vector2 _initialPosition;
        private Rectangle _lineOfSight;
        /// <summary>
        /// The facing at spawn, restored after a return trip.
        /// </summary>
        private SpriteEffects _initialorientation;

        /// <summary>
        /// Only "right" flips the sprite. Any other string leaves it unflipped, and an unflipped
        /// goblin charges to the left.
        /// </summary>
        public Goblin(Vector2 position, string facing)
            : base(null, new Core.Animation(Loader.LoadTexture("Enemies/goblin", Loader.ContentGroup.LEVEL))) {
            Position = _initialPosition = position;
            if (facing == "right")
                animation.flip = SpriteEffects.FlipHorizontally;
            _initialorientation = animation.flip;

            HP = 4;
            animation.AddAnimationC("idle", 40, 72, 6, 6, Core.Animation.LoopType.InfiniteLoop);
            animation.AddAnimationC("drop", 106, 72, new int[] { 0, 1, 2, 2, 3, 3, 3, 3, 4, 5, 6, 7, 8, 9 }, 3, Core.Animation.LoopType.FixedLastFrame, 0, 72, 0, 0, DropEnded);
            animation.AddAnimationC("attack", 106, 72, new int[] { 0, 1, 2, 3, 4, 5 }, 4, Core.Animation.LoopType.InfiniteLoop, 1060, 72);
            animation.AddAnimationC("hurt", 54, 70, 1, 36, Core.Animation.LoopType.FixedLastFrame, 0, 144);

            AddState("idle", UpdateIdle);
            AddState("drop", UpdateDrop);
            AddState("attack", UpdateAttack);
            AddState("hurt", UpdateHurt);

            SoundManager.CreateSound("Goblin atacando", "Content/Sound/Level 7/Goblin atacando.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Goblin dano", "Content/Sound/Level 7/Goblin dano.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            ChangeState("idle", true);
        }

        /// <summary>
        /// The spear hits for 2 here every update unless the goblin is hurt. Separate body contact
        /// in OnCollide hits for 4.
        /// </summary>
        public override void Update(GameTime gameTime) {
            if (_spearBounds != Rectangle.Empty && currentState.name != "hurt" && _spearBounds.Intersects(Scenes.Sandbox.Self.hero.collisionBounds))
                Scenes.Sandbox.Self.hero.Hurt(2, _spearBounds, true);
            base.Update(gameTime);
        }

        public void SetFlipped(SpriteEffects effect) {
            animation.flip = effect;
        }

        /// <summary>
        /// The sight box is 64 tall, centered on Y, and extends 256 px toward the facing side. When
        /// unflipped the width is negative, so it spans leftward, and NormalizeRectangle is applied
        /// to that rectangle.
        /// </summary>
        private void UpdateIdle() {
            var onGround = OnGround;
            Velocity.X = 0;
            if (_attackDelay > -10)
                _attackDelay--;
            _lineOfSight = new Rectangle(Position.intX(), Position.intY() - 32, animation.flip == SpriteEffects.FlipHorizontally ? 256 : -256, 64).NormalizeRectangle();
            if (_attackDelay <= 0 && _lineOfSight.Intersects(Scenes.Sandbox.Self.hero.collisionBounds) && onGround) {
                _attackingHero = true;
                ChangeState("drop", true);
            }
            else if (_attackDelay <= -10 && onGround && MathHelper.Distance(Position.X, _initialPosition.X) > 20) {
                _attackingHero = false;
                ChangeState("drop", true);
            }
        }

        /// <summary>
        /// The charge cry plays once, at tick 3 of the drop animation, and only while on screen.
        /// </summary>
        private void UpdateDrop() {
            if (animation.timeCounter == 3 && onScreen) {
                SoundManager.PlaySceneSoundFX("Goblin atacando", false).setVolume(0.65f);
            }
        }

        private void DropEnded() {
            ChangeState("attack", true);
        }

        /// <summary>
        /// A flipped goblin charges right and an unflipped one charges left. Both branches stop and
        /// turn around on a solid 2 px ahead at mid-height, or when there is no floor 4 px ahead
        /// and 2 px below. Both can also stop at the reach point: 128 px past the hero's center
        /// when chasing, or the spawn X when returning. Each stop sets the 120-frame delay and goes
        /// back to idle.
        /// </summary>
        private void UpdateAttack() {
            if (animation.flip == SpriteEffects.FlipHorizontally) {
                Velocity.X = 2.0f;
                if (Scenes.Sandbox.Self.PointCastSolid(new Point(collisionBounds.Right + 2, collisionBounds.Center.Y)) || !Scenes.Sandbox.Self.PointCast(new Point(collisionBounds.Right + 4, collisionBounds.Bottom + 2))) {
                    animation.flip = SpriteEffects.None;
                    Velocity.X = 0.0f;
                    _attackDelay = 120;
                    ChangeState("idle", true);
                }
                float reach = _attackingHero ? Scenes.Sandbox.Self.hero.collisionBounds.Center.X + 128 : _initialPosition.X;
                if (collisionBounds.Center.X > reach) {
                    animation.flip = _attackingHero ? SpriteEffects.None : _initialorientation;
                    Velocity.X = 0.0f;
                    _attackDelay = 120;
                    ChangeState("idle", true);
                }
            }
            else {
                Velocity.X = -2.0f;
                if (Scenes.Sandbox.Self.PointCastSolid(new Point(collisionBounds.Left - 2, collisionBounds.Center.Y)) || !Scenes.Sandbox.Self.PointCast(new Point(collisionBounds.Left - 4, collisionBounds.Bottom + 2))) {
                    animation.flip = SpriteEffects.FlipHorizontally;
                    Velocity.X = 0.0f;
                    _attackDelay = 120;
                    ChangeState("idle", true);
                }
                float reach = _attackingHero ? Scenes.Sandbox.Self.hero.collisionBounds.Center.X - 128 : _initialPosition.X;
                if (collisionBounds.Center.X < reach) {
                    animation.flip = _attackingHero ? SpriteEffects.FlipHorizontally : _initialorientation;
                    Velocity.X = 0.0f;
                    _attackDelay = 120;
                    ChangeState("idle", true);
                }
            }
        }

        /// <summary>
        /// Body contact hurts the hero for 4, with the spear rectangle as the hit source, which is
        /// empty during drop and hurt.
        /// </summary>
        public override void OnCollide(Object2D otherObject) {
            if (otherObject is Hero)
                ((Hero)otherObject).Hurt(4, _spearBounds, true);
            base.OnCollide(otherObject);
        }

        /// <summary>
        /// A dead goblin spawns its death animation and is removed once the hurt animation ends or
        /// it lands. A living one waits until it is on the ground, turns toward the hero, and goes
        /// back to idle.
        /// </summary>
        private void UpdateHurt() {
            if (HP <= 0) {
                if (animation.currentAnimation.isFinished || OnGround) {
                    Scenes.Sandbox.Self.AddObject(new DeathAnimation(Position, 1, false));
                    kill = true;
                }
            }
            if (HP > 0 && OnGround) {
                if (Scenes.Sandbox.Self.hero.Position.X > Position.X)
                    animation.flip = SpriteEffects.FlipHorizontally;
                else
                    animation.flip = SpriteEffects.None;
                ChangeState("idle", true);
            }
        }

        /// <summary>
        /// Each accepted hit knocks the goblin 1 px per update away from the hero and 3 up, and
        /// forces the hurt state. The result is whatever base.Hurt returns.
        /// </summary>
        public override bool Hurt(int damage, int invulTime = 0) {
            if (this.invulTime > 0)
                return false;
            HP -= damage;
            ChangeState("hurt", true);
            if (onScreen) {
                SoundManager.PlaySceneSoundFX("Goblin dano", false).setVolume(0.65f);
            }
            if (Scenes.Sandbox.Self.hero.collisionBounds.Center.X > collisionBounds.Center.X) {
                Velocity.X = -1;
                Velocity.Y = -3;
            }
            else {

                Velocity.X = 1;
                Velocity.Y = -3;
            }
            this.invulTime = invulTime;
            tintTimer = 10;
            return base.Hurt(damage, invulTime);
        }

        /// <summary>
        /// The body is always 24 by 32, starting 12 px left of and 4 px below the position. In idle
        /// the spear is a 24 by 72 upright box ending at the body's bottom. In attack it is 52 px
        /// wide on the facing side. Drop and hurt have no spear, and any other state keeps the
        /// previous bounds.
        /// </summary>
        public override void CalculateCollisionBounds() {
            switch (currentState.name) {
                case "hurt":
                    collisionBounds = new Rectangle(Position.intX() - 12, Position.intY() + 4, 24, 32);
                    _spearBounds = Rectangle.Empty;
                    break;
                case "idle":
                    collisionBounds = new Rectangle(Position.intX() - 12, Position.intY() + 4, 24, 32);
                    _spearBounds = new Rectangle(Position.intX() - 12, collisionBounds.Bottom - 72, 24, 72);
                    break;
                case "drop":
                    _spearBounds = Rectangle.Empty;
                    collisionBounds = new Rectangle(Position.intX() - 12, Position.intY() + 4, 24, 32);
                    break;
                case "attack":
                    _spearBounds = new Rectangle(Position.intX() + (animation.flip == SpriteEffects.FlipHorizontally ? 0 : -52), Position.intY() + 4, 52, 32);
                    collisionBounds = new Rectangle(Position.intX() - 12, Position.intY() + 4, 24, 32);

                    break;
            }
        }

        /// <summary>
        /// With debug drawing on, the spear and sight boxes are outlined.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch) {
            base.Draw(spriteBatch);
            if (HeroGame.DrawDebug) {
                spriteBatch.DrawRectangle(_spearBounds, Color.PaleVioletRed);
                spriteBatch.DrawRectangle(_lineOfSight, Color.MediumAquamarine);
            }
        }
    }
}
