/*
 * Drives a penguin minion as a small state machine. The constructor registers one animation and
 * one update delegate per state name, and the public calls Salute, SlideIntro and Slide switch
 * states and set velocities. Sliding minions hop over ledges while they still have jumps left.
 * Touching the hero deals 4 damage, and Hurt refuses damage. Initialize needs a PenguinBoss
 * already in the sandbox, and the minion turns to face it.
 */
using System.Linq;
using MelneTia.Objects.Enemies;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Core;
using Microsoft.Xna.Framework;
using MelneTia.Core.Utils;
using MelneTia.Scenes;

namespace MelneTia.Objects
{
    class PenguinMinion : Enemy
    {
        public bool Spawned = true;
        public PenguinSlideDirection PenguinSlideDirection;

        PenguinBoss _boss;
        public int Wave;
        public int JumpCounts = 0;
        public PenguinMinion(Vector2 position)
            : base(null, new Animation(Loader.LoadTexture("Enemies/DLC_MINIBOSS/genpenguin/genpenguin_minion", Loader.ContentGroup.LEVEL)))
        {
            HP = 2;
            Position = position;
            Position.X += 16;

            // The sheet is 6 columns by 2 rows. Jump, dead and jumpIntro all show the single frame
            // at column 4 of row 2, while slide and slideIntro run four frames from the start of
            // row 2.
            int fw = animation.spriteSheet.Width / 6;
            int fh = animation.spriteSheet.Height / 2;

            animation.AddAnimationC("idle", fw, fh, 1, 64, Animation.LoopType.InfiniteLoop);

            // Plays frames 0 to 5 and then holds frame 5, so the salute ends on its last pose.
            animation.AddAnimationC("salute", fw, fh, new int[] { 0, 1, 2, 3, 4, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5 }, 6, Animation.LoopType.FixedLastFrame);

            animation.AddAnimationC("jump", fw, fh, 1, 64, Animation.LoopType.InfiniteLoop, fw * 4, fh);

            animation.AddAnimationC("dead", fw, fh, 1, 64, Animation.LoopType.InfiniteLoop, fw * 4, fh);

            animation.AddAnimationC("jumpIntro", fw, fh, 1, 64, Animation.LoopType.InfiniteLoop, fw * 4, fh);

            animation.AddAnimationC("slide", fw, fh, 4, 6, Animation.LoopType.InfiniteLoop, 0, fh);


            animation.AddAnimationC("slideIntro", fw, fh, 4, 6, Animation.LoopType.InfiniteLoop, 0, fh);

            AddState("idle", delegate { });
            AddState("salute", UpdateSalute);
            AddState("jump", UpdateJump);
            AddState("jumpIntro", UpdateJumpIntro);
            AddState("slide", UpdateSlide);
            AddState("slideIntro", UpdateSlideIntro);
            AddState("dead", UpdateDead);

            animation.offset.Y = -5;

            ChangeState("idle");

            collidesWithSolid = true;
        }


        public override void Initialize()
        {
            base.Initialize();
            _boss = Sandbox.Self.GetObjects<PenguinBoss>().First();

            // First throws if no PenguinBoss is in the sandbox yet. A minion to the left of the
            // boss is flipped horizontally.
            animation.flip = Position.X < _boss.Position.X ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
        }

        public override string CalculateDrops()
        {
            return "NoDrop";
        }


        public void Salute()
        {
            ChangeState("salute");
        }



        public void SlideIntro()
        {
            // The direction follows the facing set in Initialize: a flipped minion is treated as
            // RightToLeft.
            bool r = animation.flip == SpriteEffects.FlipHorizontally;

            PenguinSlideDirection = r ? PenguinSlideDirection.RightToLeft : PenguinSlideDirection.LeftToRight;

            Velocity.X = r ? 1.5f : -1.5f;
            Velocity.Y = -2;
            // Lifting it 2 pixels, more than the 1-pixel probe in UpdateJumpIntro, stops that
            // landing check from passing at the very start of the hop.
            Position.Y -= 2;

            ChangeState("jumpIntro");
        }

        public void Slide(PenguinPit pit, bool jumpOnStart = false, int jumpCount = 0)
        {
            // The minion starts at the pit centre and takes the pit's direction, with an X speed
            // of 4.5 signed by that direction.
            Position = pit.collisionBounds.Center.ToVector2();
            PenguinSlideDirection = pit.PenguinSlideDirection;

            animation.flip = PenguinSlideDirection == PenguinSlideDirection.LeftToRight ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
            Velocity.X = PenguinSlideDirection == PenguinSlideDirection.LeftToRight ? 4.5f : -4.5f;

            ChangeState("slide");


            // An opening jump is given only for pits with a nonzero Elevation. It is slightly
            // stronger for RightToLeft (-6 against -5.5).
            if (jumpOnStart && pit.Elevation != 0)
            {
                Velocity.Y = PenguinSlideDirection == PenguinSlideDirection.LeftToRight ? -5.5f : -6;
            }

            // This sets how many ledge hops VerifyJumpOnEdge may still spend.
            JumpCounts = jumpCount;
        }




        void UpdateJumpIntro()
        {
            // Probes the pixel just below the bottom centre. Hitting solid means the hop has
            // landed, so the minion starts sliding at 5 with two ledge hops allowed.
            var op = new Point(collisionBounds.Center.X, collisionBounds.Bottom + 1);
            if (Sandbox.Self.PointCastSolid(op))
            {

                Velocity.X = animation.flip == SpriteEffects.FlipHorizontally ? 5 : -5;

                ChangeState("slideIntro");

                JumpCounts = 2;
            }
        }


        void UpdateSlideIntro()
        {
            VerifyJumpOnEdge();
        }

        void UpdateSalute()
        {

        }


        void UpdateJump()
        {

        }

        void UpdateSlide()
        {
            VerifyJumpOnEdge();
        }

        bool _deathInpulse;

        void UpdateDead()
        {
            // The flag makes the push and the timer happen once, on the first dead update. A
            // minion to the right of the hero gets X -3, and one to the left gets +3.
            // ExplodeAndDie is handed to a non-repeating ActionTimer set to 60.
            if (!_deathInpulse)
            {
                Velocity.X = Position.X > Sandbox.Self.hero.Position.X ? -3 : 3;
                Velocity.Y = -3.5f;
                _deathInpulse = true;

                var ac = new ActionTimer(60, ExplodeAndDie, repeat: false);
            }
        }

        void ExplodeAndDie()
        {
            Sandbox.Self.AddObject(new DeathAnimation(Position, 1f));
            kill = true;
        }


        /// <summary>
        /// Runs only while hops remain and the minion is on the ground, so each edge costs one hop.
        /// It checks a point 2 pixels below the bottom and 2 pixels inside the leading edge. If
        /// that point is not solid, the ground ends ahead and the minion jumps. With JumpCounts 2
        /// it clears two drops and falls off the third.
        /// </summary>
        void VerifyJumpOnEdge()
        {
            if (JumpCounts == 0)
                return;

            if (!OnGround)
                return;

            Point opf = new Point(PenguinSlideDirection == PenguinSlideDirection.LeftToRight ? collisionBounds.Right - 2 : collisionBounds.Left + 2, collisionBounds.Bottom + 2);

            if (!Sandbox.Self.PointCastSolid(opf))
            {

                Velocity.Y = -4.5f;
                JumpCounts--;
            }
        }
        /// <summary>
        /// Damage through Hurt is ignored and reported as not applied.
        /// </summary>
        public override bool Hurt(int damage, int invulTime = 0)
        {
            return false;
        }

        public override void OnCollide(Object2D otherObject)
        {
            if (otherObject is Hero)
            {
                // The boss achievement flag is cleared only when the hero actually took the hit,
                // that is, when Hurt returned true.
                bool r = Sandbox.Self.hero.Hurt(4, collisionBounds);

                if (r)
                {
                    PenguinBoss.CanRecieveAchievement = false;
                }
            }

            base.OnCollide(otherObject);
        }


        public override void CalculateCollisionBounds()
        {
            // A 16x24 box whose left edge is 14 pixels left of Position and whose top is 6 pixels
            // above it.
            collisionBounds = new Rectangle(Position.intX() - 14, Position.intY() - 6, 16, 24);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            animation.offset.Y = -5;
            base.Draw(spriteBatch);

            if (HeroGame.DrawDebug)
            {
                spriteBatch.DrawRectangle(collisionBounds, Color.Azure);


                // Same probe point as in VerifyJumpOnEdge, drawn as a 1-pixel red mark in debug
                // mode.
                Point opf = new Point(PenguinSlideDirection == PenguinSlideDirection.LeftToRight ? collisionBounds.Right - 2 : collisionBounds.Left + 2
                    , collisionBounds.Bottom + 2);

                LineBatch.DrawLine(spriteBatch, Color.Red, opf.ToVector2(), opf.ToVector2() + new Vector2(1, 0));
            }
        }

    }


    public enum PenguinSlideDirection
    {
        LeftToRight = 0,
        RightToLeft = 1,
    }
}
