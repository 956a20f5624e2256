/*
 * Platforms that flicker in and out through four states, optionally driven in sequence by a timer.
 * On its own, each GlitchingPlatform loops Active, Disappearing, Inactive, Appearing by its frame
 * counts, and it is uncollidable and invisible only while Inactive. A GlitchingPlatformTimer
 * instead gathers named platforms into groups and turns off their own looping. It activates one
 * group at a time, then switches all groups off for a reset period before starting again from the
 * first. Groups pass Activate or Deactivate to their platforms, which ignore calls that would not
 * change direction.
 */
namespace MelneTia.Objects.Platforms
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using MelneTia.Core;
    using MelneTia.Engine.Core.Objects;
    using MelneTia.Engine.Utils;
    using MelneTia.Objects.Events;
    using MelneTia.Objects.GameObjects;
    using MelneTia.Scenes;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Penumbra;

    internal class GlitchingPlatformTimer : Object2D
    {
        private List<GlitchingPlatformGroup> _platformGroups;
        /// <summary>
        /// Comma-separated entries; in Initialize, each entry is looked up as one group's platform
        /// name.
        /// </summary>
        private string _platNames;
        /// <summary>
        /// Number of updates all groups stay off between the last group's turn and the restart at
        /// group 0.
        /// </summary>
        private int _resetFrames;
        private int _groupCount;
        private int _currentGroup;
        /// <summary>
        /// Counts down each update. The group switches when it reaches 0, and it keeps going
        /// negative during the reset.
        /// </summary>
        private int _nextGroupTimer;
        private int _resetTimer;
        private int _timerFrames = 240;

        public GlitchingPlatformTimer(string platNames, int resetFrames, int timerFrames = 240)
            : base(null)
        {
            this._platformGroups = new List<GlitchingPlatformGroup>();
            this._platNames = platNames;
            this._resetFrames = resetFrames;
            // A zero timer argument keeps the default of 240 updates per group.
            if (timerFrames != 0)
            {
                this._timerFrames = timerFrames;
            }

            this.ignoresCollision = true;
            this.collidesWithSolid = false;
        }

        /// <summary>
        /// Looks platforms up by name, so they must already be among Sandbox.Self's objects when
        /// this runs.
        /// </summary>
        public override void Initialize()
        {
            foreach (var platName in this._platNames.Split(','))
            {
                GlitchingPlatformGroup platGroup = new GlitchingPlatformGroup(platName);
                // Turns off the platforms' own timing, so only this timer's Activate and
                // Deactivate calls move them between Active and Inactive.
                platGroup.DeisableAutomatic();
                this._platformGroups.Add(platGroup);
            }

            this._groupCount = this._platformGroups.Count;

            // Starts with group 0 active and every other group told to deactivate. Fewer than two
            // groups throws InvalidOperationException, after group 0 has already been activated.
            this.ChangeActiveGroup(0);

            if (this._groupCount <= 1)
            {
                throw new InvalidOperationException("GlitchingPlatformTimer must have at least 2 groups on it.");
            }

            this._nextGroupTimer = this._timerFrames;
            this._resetTimer = this._resetFrames;
        }

        public override void Update(GameTime gameTime)
        {
            // With 3 groups, 240 timer frames and 120 reset frames, groups 0, 1 and 2 each get 240
            // updates. Then all are off for roughly 120 updates, and group 0 starts again.
            if (--this._nextGroupTimer <= 0)
            {
                if (this._currentGroup + 1 < this._groupCount)
                {
                    this.ChangeActiveGroup(this._currentGroup + 1);
                    this._nextGroupTimer = this._timerFrames;
                }
                else
                {
                    // First update of the reset: resetTimer still equals its full value, so all
                    // groups are switched off once.
                    if (this._resetTimer == this._resetFrames)
                    {
                        this.ChangeActiveGroup(-1);
                        // ChangeActiveGroup(-1) left _currentGroup at -1. Putting it back to the
                        // last index keeps the next updates in this reset branch instead of
                        // advancing to group 0 at once.
                        this._currentGroup = this._groupCount - 1;
                    }

                    // Counts the reset down by one per update. nextGroupTimer stays at or below 0
                    // meanwhile, so this branch is entered every update until the reset ends.
                    if (--this._resetTimer <= 0)
                    {
                        this._nextGroupTimer = this._timerFrames;
                        this._resetTimer = this._resetFrames;
                        this.ChangeActiveGroup(0);
                    }
                }
            }

            base.Update(gameTime);
        }

        private void ChangeActiveGroup(int groupIndex)
        {
            this._currentGroup = groupIndex;
            // Any index outside 0..count-1, such as -1, deactivates every group.
            for (int i = this._platformGroups.Count, g = 0; g < i; g++)
            {
                this._platformGroups[g].SetGroupActivate(g == this._currentGroup);
            }
        }
    }

    internal class GlitchingPlatformGroup
    {
        private List<GlitchingPlatform> _platforms;

        public GlitchingPlatformGroup(string platformNames)
        {
            // Platforms are collected once here by name, so platforms added to the scene later are
            // not part of the group.
            this._platforms = Sandbox.Self.GetObjectsByName<GlitchingPlatform>(platformNames).ToList();
        }

        public void DeisableAutomatic()
        {
            for (int i = this._platforms.Count, g = 0; g < i; g++)
            {
                this._platforms[g].Automatic = false;
            }
        }

        public void SetGroupActivate(bool activate)
        {
            if (activate)
            {
                this.ActivateGroup();
            }
            else
            {
                this.DeactivateGroup();
            }
        }

        private void ActivateGroup()
        {
            for (int i = this._platforms.Count, g = 0; g < i; g++)
            {
                this._platforms[g].Activate();
            }
        }

        private void DeactivateGroup()
        {
            for (int i = this._platforms.Count, g = 0; g < i; g++)
            {
                this._platforms[g].Deactivate();
            }
        }
    }

    internal class GlitchingPlatform : DynamicObject, IShadowCaster
    {
        /// <summary>
        /// Cycle when Automatic: Active → Disappearing → Inactive → Appearing → Active. Appearing
        /// and Disappearing always finish by themselves.
        /// </summary>
        private enum GlitchPlatformsStates
        {
            Active,
            Appearing,
            Disappearing,
            Inactive
        }

        /// <summary>
        /// When false, Active and Inactive last until Activate or Deactivate is called; the
        /// transition states still run out on their own.
        /// </summary>
        public bool Automatic = true;
        private Animation _anim;
        private bool _noShadow;
        private StateMachine<GlitchPlatformsStates> _stateMachine;
        private Hull _hull;
        private int _activeDuraion;
        private int _appearingDuraion;
        private int _disappearingDuration;
        private int _inactiveDuration;

        /// <summary>
        /// Default durations in updates; a constructor argument of 0 keeps them.
        /// </summary>
        private int _framesActive = 300;
        private int _framesInactive = 300;
        private int _transitionFrames = 60;

        public GlitchingPlatform(Vector2 position, int framesActive = 300, int framesInactive = 300, int transitionFrames = 60, bool ignoreFloat = false, bool startInactive = false, bool noShadow = false)
            : base(null)
        {
            if (framesActive != 0)
            {
                this._framesActive = framesActive;
            }

            if (framesInactive != 0)
            {
                this._framesInactive = framesInactive;
            }

            if (transitionFrames != 0)
            {
                this._transitionFrames = transitionFrames;
            }

            var spriteSheet = Loader.LoadTexture("Objects/glitch_platform", Loader.ContentGroup.LEVEL);
            // The sheet is cut into a grid of frames five columns wide and three rows high.
            int width = spriteSheet.Width / 5;
            int height = spriteSheet.Height / 3;

            this._anim = new Animation(spriteSheet);
            this._anim.AddAnimationC("active", width, height, 1, 8, Animation.LoopType.FixedLastFrame);
            this._anim.AddAnimationC("appearing", width, height, 8, RNG.NextInt(6, 9), Animation.LoopType.InfiniteLoop, width);
            this._anim.AddAnimationC("disappearing", width, height, 8, RNG.NextInt(6, 9), Animation.LoopType.InfiniteLoop, width);
            this._anim.AddAnimationC("inactive", width, height, 1, 8, Animation.LoopType.FixedLastFrame, width * 2, height * 2);
            this._anim.SetAnimation("active");

            this._stateMachine = new StateMachine<GlitchPlatformsStates>();
            this._stateMachine.Register(GlitchPlatformsStates.Active, this.OnStartActive, this.UpdateActive, this.OnFinishActive);
            this._stateMachine.Register(GlitchPlatformsStates.Appearing, this.OnStartAppearing, this.UpdateAppearing, this.OnFinishAppearing);
            this._stateMachine.Register(GlitchPlatformsStates.Disappearing, this.OnStartDisappearing, this.UpdateDisappearing, this.OnFinishDisappearing);
            this._stateMachine.Register(GlitchPlatformsStates.Inactive, this.OnStartInactive, this.UpdateInactive, this.OnFinishInactive);

            if (startInactive)
            {
                this._stateMachine.ChangeState(GlitchPlatformsStates.Inactive);
            }
            else
            {
                this._stateMachine.ChangeState(GlitchPlatformsStates.Active);
            }

            this.isSolid = false;
            this.isSemiSolid = true;
            this.Origin = Vector2.Zero;
            this.ApplyGravity = false;
            this.collidesWithSolid = false;
            this.Position = position;
            this._noShadow = noShadow;

            this.ignoreCollisionWith.Add(typeof(InvisibleWall));
            this.ignoreCollisionWith.Add(typeof(EventTrigger));
            this.ignoreCollisionWith.Add(typeof(WaterSlide));
        }

        private void OnStartActive()
        {
            this._activeDuraion = this._framesActive;
            this._anim.SetAnimation("active");
        }

        private void UpdateActive()
        {
            if (!this.Automatic)
            {
                return;
            }

            // Pre-decrement: with 300 frames, the platform leaves Active on its 300th update in
            // that state.
            if (--this._activeDuraion <= 0)
            {
                this._stateMachine.ChangeState(GlitchPlatformsStates.Disappearing);
            }
        }

        private void OnFinishActive()
        {
        }

        private void OnStartAppearing()
        {
            this._appearingDuraion = this._transitionFrames;
            this._anim.SetAnimation("appearing");
        }

        private void UpdateAppearing()
        {
            if (--this._appearingDuraion <= 0)
            {
                this._stateMachine.ChangeState(GlitchPlatformsStates.Active);
            }
        }

        private void OnFinishAppearing()
        {
        }

        private void OnStartDisappearing()
        {
            this._disappearingDuration = this._transitionFrames;
            this._anim.SetAnimation("disappearing");
        }

        private void UpdateDisappearing()
        {
            if (--this._disappearingDuration <= 0)
            {
                this._stateMachine.ChangeState(GlitchPlatformsStates.Inactive);
            }
        }

        private void OnFinishDisappearing()
        {
        }

        private void OnStartInactive()
        {
            // Inactive hides the sprite with alpha 0. OnFinishInactive restores 1 on leaving, so
            // Appearing is drawn fully opaque.
            this._anim.alpha = 0f;
            this._inactiveDuration = this._framesInactive;
            this._anim.SetAnimation("inactive");
        }

        private void UpdateInactive()
        {
            if (!this.Automatic)
            {
                return;
            }

            if (--this._inactiveDuration <= 0)
            {
                this._stateMachine.ChangeState(GlitchPlatformsStates.Appearing);
            }
        }

        private void OnFinishInactive()
        {
            this._anim.alpha = 1f;
        }

        public void Activate()
        {
            // Only a platform that is disappearing or gone is turned back toward active. Calling
            // this on an Active or Appearing platform does nothing, so repeated calls change
            // nothing.
            Enum stateID = this._stateMachine.CurrentState.ID;
            if (stateID.Equals(GlitchPlatformsStates.Disappearing) || stateID.Equals(GlitchPlatformsStates.Inactive))
            {
                this._stateMachine.ChangeState(GlitchPlatformsStates.Appearing);
            }
        }

        public void Deactivate()
        {
            Enum stateID = this._stateMachine.CurrentState.ID;
            // Mirror of Activate: only an Active or Appearing platform is sent to Disappearing,
            // which then runs its transition frames before Inactive.
            if (stateID.Equals(GlitchPlatformsStates.Appearing) || stateID.Equals(GlitchPlatformsStates.Active))
            {
                this._stateMachine.ChangeState(GlitchPlatformsStates.Disappearing);
            }
        }

        public override void Update(GameTime gameTime)
        {
            // The state is advanced before the bounds and hull are computed, so a state change
            // shows in collision and shadow in the same update.
            this._anim.Update();
            this._stateMachine.Update();
            this.CalculateCollisionBounds();

            this.UpdateShadowCaster();

            base.Update(gameTime);
        }

        public override void CalculateCollisionBounds()
        {
            GlitchPlatformsStates stateID = this._stateMachine.CurrentState.ID;
            // Only Inactive is passable; during Appearing and Disappearing the platform still has
            // full bounds.
            if (stateID == GlitchPlatformsStates.Inactive)
            {
                this.collisionBounds = Rectangle.Empty;
            }
            else
            {
                // A 40 by 16 box starting 11 units right of Position.
                this.collisionBounds = new Rectangle(ExtensionMethods.intX(this.Position) + 11, ExtensionMethods.intY(this.Position), 40, 16);
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            this._anim.Draw(spriteBatch, this.Position);
            if (HeroGame.DrawDebug)
            {
                spriteBatch.DrawRectangle(this.collisionBounds, Color.Cornsilk);
            }

            base.Draw(spriteBatch);
        }

        public Hull GetShadowHull()
        {
            this._hull = Hull.CreateRectangle(new Vector2(this.collisionBounds.Width, this.collisionBounds.Height));
            // The hull is enabled in every state except Active. While Inactive the bounds are
            // empty, so the hull gets zero size.
            this._hull.Enabled = (GlitchPlatformsStates)this._stateMachine.CurrentState.ID != GlitchPlatformsStates.Active;
            this._hull.Position = this.collisionBounds.Center.ToVector2();
            this._hull.Scale = new Vector2(this.collisionBounds.Width, this.collisionBounds.Height);
            return this._hull;
        }

        public void UpdateShadowCaster()
        {
            // GetShadowHull must have created _hull before this runs with lighting enabled.
            if (!Sandbox.Self.EnableLighting)
            {
                return;
            }

            this._hull.Enabled = (GlitchPlatformsStates)this._stateMachine.CurrentState.ID != GlitchPlatformsStates.Active;
            this._hull.Position = this.collisionBounds.Center.ToVector2();
            this._hull.Scale = new Vector2(this.collisionBounds.Width, this.collisionBounds.Height);
        }
    }
}
