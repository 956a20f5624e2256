/*
 * A zombie enemy that waits unseen, rises, then walks back and forth, turning at ledges, at walls
 * and when stuck. The states run wait → appear → walk. Hurt animations hand control back to walk,
 * or to walk_fire once a fireball has set it burning. Burning changes its animations, lowers its
 * contact damage, shortens the gap between walking sounds and fades a reddish point light in. The
 * light fades back out at death.
 */
using MelneTia.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.Projectiles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Penumbra;

namespace MelneTia.Objects.Enemies {

    class Zombie : Enemy, IBurnable, ILightSource {
        /// <summary>
        /// A single PointLight object: GetLight configures it fully, and UpdateLight moves it and
        /// sets its intensity every frame.
        /// </summary>
        PointLight light = new PointLight();
        public int onScreenCounter;

        public float speed;

        public bool left;

        /// <summary>
        /// Eased 5% per frame toward 0.7 while the zombie is burning and alive, and toward 0
        /// otherwise. It starts at 0, so a zombie that is not burning gives no light.
        /// </summary>
        float lightIntensity;

        /// <summary>
        /// Drawn from 140..200 and used as a branch. Below 165 (for example 150), the zombie waits
        /// for the hero to come within 140 px. At 180, it rises as soon as it is on screen.
        /// </summary>
        int timeToWakeup;

        bool isBurning;

        /// <summary>
        /// Countdown to the next walking sound; it is reset to 240..420 frames, or 70 fewer when
        /// burning.
        /// </summary>
        int timeToMakeAnAnnoyingZombieSound;

        /// <summary>
        /// Counts consecutive frames in which the integer X position has not changed; 5 in a row
        /// turn the zombie around.
        /// </summary>
        int stuckCounter;

        float lastPosX;


        public Zombie() : base(null, new Animation(Loader.LoadTexture("Enemies/DLC_MORTOS/zombie", Loader.ContentGroup.LEVEL))) {

            animation.AddAnimationC("wait", 52, 56, 1, 32, Animation.LoopType.FixedLastFrame, 0, 56, 0, 0, null);
            animation.AddAnimationC("walk", 52, 56, 10, 8, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
            // The appear and hurt animations end with callbacks that choose walk or walk_fire from
            // the current burning flag. The hurt states themselves do nothing and just wait for
            // these callbacks.
            animation.AddAnimationC("appear", 52, 56, 13, 6, Animation.LoopType.FixedLastFrame, 0, 56, 0, 0, delegate () {
                if (isBurning) ChangeState("walk_fire", true);
                else ChangeState("walk", true);
            });
            animation.AddAnimationC("hurt", 52, 56, 1, 16, Animation.LoopType.FixedLastFrame, 0, 56 * 2, 0, 0, delegate () {
                if (isBurning) ChangeState("walk_fire", true);
                else ChangeState("walk", true);
            });

            animation.AddAnimationC("walk_fire", 55, 79, 10, 8, Animation.LoopType.InfiniteLoop, 0, 56 * 3, 0, -11, null);
            animation.AddAnimationC("hurt_fire", 63, 80, 2, 8, Animation.LoopType.FixedLastFrame, 0, 56 * 3 + 80, 0, -11, delegate () {
                ChangeState("walk_fire", true);
            });

            AddState("wait", UpdateWait);
            AddState("walk", UpdateWalk);
            AddState("appear", UpdateAppear);
            AddState("hurt", delegate () { });
            AddState("hurt_fire", delegate () { });
            AddState("walk_fire", UpdateWalk);

            ignoreCollisionWith.Add(typeof(CustomMarker));

            ChangeState("wait", true);

            HP = 8;

            // A random starting direction; the same value also sets the initial sprite flip.
            left = animation.flippedHorizontally = RNG.NextBool(0.5f);

            SoundManager.CreateSound("Zumbi Andando 1", "Content/Sound/DLC_MORTOS/Zumbi Andando 1.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Zumbi Andando 2", "Content/Sound/DLC_MORTOS/Zumbi Andando 2.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Zumbi Andando 3", "Content/Sound/DLC_MORTOS/Zumbi Andando 3.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Zumbi Andando 4", "Content/Sound/DLC_MORTOS/Zumbi Andando 4.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

            SoundManager.CreateSound("Zumbi Dano 1", "Content/Sound/DLC_MORTOS/Zumbi Dano 1.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Zumbi Dano 2", "Content/Sound/DLC_MORTOS/Zumbi Dano 2.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Zumbi Dano 3", "Content/Sound/DLC_MORTOS/Zumbi Dano 3.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Zumbi Dano 4", "Content/Sound/DLC_MORTOS/Zumbi Dano 4.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Zumbi Surgindo", "Content/Sound/DLC_MORTOS/Zumbi Surgindo.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

            speed = RNG.NextFloat(0.55f, 0.75f);

            timeToMakeAnAnnoyingZombieSound = RNG.NextInt(240, 420);

            timeToWakeup = RNG.NextInt(140, 200);

            // The zombie passes through other zombies, custom doors, MatoMonster and DarkSlime
            // instead of colliding with them.
            ignoreCollisionWith.Add(typeof(Zombie));
            ignoreCollisionWith.Add(typeof(CustomDoor));
            ignoreCollisionWith.Add(typeof(MatoMonster));
            ignoreCollisionWith.Add(typeof(DarkSlime));
        }

        public override void Update(GameTime gameTime) {

            if (isBurning && HP > 0) {
                lightIntensity = MathHelper.Lerp(lightIntensity, 0.7f, 0.05f);
            } else {
                lightIntensity = MathHelper.Lerp(lightIntensity, 0f, 0.05f);
            }

            UpdateLight();

            base.Update(gameTime);
        }

        void UpdateWait() {
            if (onScreen) {
                onScreenCounter++;

                if (timeToWakeup < 165) {
                    if (Vector2.Distance(Position, Sandbox.Self.hero.Position) < 140) {
                        ChangeState("appear", true);
                        SoundManager.PlaySceneSoundFX("Zumbi Surgindo", false).setPitch(RNG.NextFloat(0.8f, 1.2f));

                    }
                } else {
                    ChangeState("appear", true);
                    FMOD.Channel channel = SoundManager.PlaySceneSoundFX("Zumbi Surgindo", false);
                    channel.setPitch(RNG.NextFloat(0.8f, 1.2f));
                }
            }
        }

        void UpdateWalk() {
            
            // Post-decrement compares the value before lowering it. The timer resets whether or
            // not a sound played, and sounds play only on screen.
            if (timeToMakeAnAnnoyingZombieSound-- <= 0) {
                if (onScreen) SoundManager.PlaySceneSoundFX("Zumbi Andando " + (RNG.NextInt(1, 5)).ToString(), false);
                timeToMakeAnAnnoyingZombieSound = RNG.NextInt(240, 420);
                if(isBurning) timeToMakeAnAnnoyingZombieSound -= 70;
            }

            // Horizontal velocity and facing are set before the ground check, so a zombie in the
            // air keeps moving.
            if (left) {
                Velocity.X = -speed;
                animation.flip = SpriteEffects.FlipHorizontally;
            } else {
                Velocity.X = speed;
                animation.flip = SpriteEffects.None;
            }

            if (!OnGround)
                return;

            if (left) {
                // A 24 px downward line from the front bottom corner that finds nothing means a
                // ledge ahead, so the zombie turns.
                if (!Sandbox.Self.LineCast(new Vector2(collisionBounds.Left, collisionBounds.Bottom), new Vector2(collisionBounds.Left, collisionBounds.Bottom + 24)))
                    left = false;

                bool collidedWithFront;
                // Probes 4 px ahead at mid-height. The zombie turns when PointCast reports a hit
                // and collidedWithFront comes back false.
                if(Sandbox.Self.PointCast(new Point(collisionBounds.Left - 4, collisionBounds.Center.Y), out collidedWithFront)){
                    if(!collidedWithFront)left = false;
                }
            } else {
                if (!Sandbox.Self.LineCast(new Vector2(collisionBounds.Right, collisionBounds.Bottom), new Vector2(collisionBounds.Right, collisionBounds.Bottom + 24)))
                    left = true;

                bool collidedWithFront;
                if(Sandbox.Self.PointCast(new Point(collisionBounds.Right + 4, collisionBounds.Center.Y), out collidedWithFront)){
                    if(!collidedWithFront)left = true;
                }
            }

            // Comparing whole pixels catches sub-pixel jitter against a wall; five still frames
            // flip the direction and clear the count.
            if ((int)lastPosX == (int)Position.X) {
                stuckCounter++;
                if(stuckCounter >= 5){
                    left = !left;
                    stuckCounter = 0;
                }
            } else {
                stuckCounter = 0;
            }

            lastPosX = Position.X;
        }
       
        void UpdateAppear() {
            
        }

        public override void OnCollide(Object2D otherObject) {
            // Contact damage applies only in walk and walk_fire, so a zombie that is waiting,
            // rising or flinching is harmless.
            if (!currentState.name.Contains("walk"))
                return;
            // A burning zombie deals 2 damage on contact instead of 4.
            int damage = isBurning ? 2 : 4;
            if (otherObject is Hero) {
                (otherObject as Hero).Hurt(damage, this.collisionBounds);
            }
            base.OnCollide(otherObject);
        }

        public override void CalculateCollisionBounds() {

            // While waiting, the box is only the lower 28 px (from Position down); once up, it
            // grows to 53 px, starting 25 px above Position.
            if (currentState.name == "wait")
                collisionBounds = new Rectangle(Position.intX() - 10, Position.intY(), 20, 28);
            else
                collisionBounds = new Rectangle(Position.intX() - 10, Position.intY() - 25, 20, 53);
        }

        public override bool Hurt(int damage, int invulTime = 0) {
            // Hits are ignored while the zombie is waiting, while invulTime is running, or once HP
            // has reached 0.
            if (currentState.name == "wait")
                return false;
            if (this.invulTime > 0 || HP <= 0)
                return false;
            this.invulTime = invulTime;
            HP -= damage;
            tintTimer = 10;
            // The !kill check stops a second lethal hit from adding another death animation and
            // sound.
            if (HP <= 0 && !kill) {
                Sandbox.Self.AddObject(new DeathAnimation(this.Position, 1f, false));
                SoundManager.PlaySceneSoundFX("Zumbi Dano " + (RNG.NextInt(1, 5)).ToString(), false);
                kill = true;
            } else if (HP > 0) {
                if (!isBurning) ChangeState("hurt", true);
                else ChangeState("hurt_fire", true);
                if (RNG.NextBool(0.3f)) {
                    SoundManager.PlaySceneSoundFX("Zumbi Dano " + (RNG.NextInt(1, 5)).ToString(), false);
                }
                // A surviving zombie is knocked upward: its velocity is replaced by four times
                // gravity, reversed.
                Velocity = -Physics.gravity * 4;
            }

            return base.Hurt(damage, invulTime);
        }

        /// <summary>
        /// Intensity is copied from the current lightIntensity, so the light starts dark and
        /// brightens only as burning raises it.
        /// </summary>
        public Light GetLight() {
            light.Color = new Color(255, 200, 200);
            light.Intensity = lightIntensity;
            light.SetScale = 300;
            light.Enabled = true;
            light.Position = new Vector2(Position.X, Position.Y - 8);
            light.ShadowType = Sandbox.Self.shadowtype;
            return light;
        }

        public void UpdateLight() {
            // When lighting is off, the light is not updated.
            if (!Sandbox.Self.EnableLighting)
                return;
            light.Intensity = lightIntensity;
            light.Position = new Vector2(Position.X, Position.Y - 8);
        }

        public void Burn(HeroFireball fireball) {
            // A zombie still in the wait state ignores fire. Otherwise every call detonates the
            // fireball, even if the zombie is already burning.
            if (currentState.name != "wait"){
                isBurning = true;
                fireball.Detonate();
            }
        }

        public bool GetBurnHurtImmunity(HeroFireball fireball) {
            // Returning false means fireballs never give the zombie immunity from burn damage.
            return false;
        }
    }
}
