/*
 * Drives a Camera2D that follows a linked object. Each frame Update reads the camera bounds and
 * decides whether the view should lead ahead of the object or trail behind it; this step is
 * skipped during cutscenes. It then flips the vertical mode when the object reaches a band at the
 * screen edge and ages any active shakes. Finally it computes the target position and hands both
 * the target and the shake offset to the camera. The horizontal lead eases over 120 frames from
 * the value stored at the last change toward +90, -90 or 0. Non-null override states take
 * precedence over the computed ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MelneTia.Engine.Core;
using MelneTia.Core;

namespace MelneTia.Objects
{
    //sistema da camera, por algum motivo dinamico
    class CameraManager
    {
        private Engine.Core.Camera2D cameraReference;
        private Rectangle screenArea;
        public Object2D linkedObject;
		public Vector2 cameraTargetPosition;
        public Vector2 offset;
        public class Shake
        {
            public int shakeCounter;
            public float intensity;

            public Shake(int shakeCounter, float intensity)
            {
                this.shakeCounter = shakeCounter;
                this.intensity = intensity;
            }
        }
        /// <summary>
        /// Kept apart from cameraTargetPosition and passed to the camera separately, so shaking
        /// never disturbs the follow logic.
        /// </summary>
        private Vector2 shakeOffset = Vector2.Zero;
        private List<Shake> shakeList = new List<Shake>();

        public bool isShaking
        {
            get { return shakeList.Count > 0; }
        }
        Rectangle debugRekt = Rectangle.Empty;
        private bool verticalOnly = false;
        private bool horizontalOnly = false;

        public enum HorizontalState
        {
            FORWARD, BACKWARDS, CENTERED
        }
        public enum VerticalState
        {
            UPWARDS, DOWNWARDS, CENTERED
        }

        private VerticalState _verticalState = VerticalState.CENTERED;

        /// <summary>
        /// The gleyOffset captured when the horizontal state last changed; it is the starting value
        /// of the current ease.
        /// </summary>
        public float storedGley = 0;
        /// <summary>
        /// Counts frames since the last horizontal change and is capped at 120, the ease duration,
        /// so the ease holds at its end value afterwards.
        /// </summary>
        private int framesOnSameState = 0;
		public HorizontalState? overrideHorizontalState = null;
        private HorizontalState _horizontalState = HorizontalState.FORWARD;
        /// <summary>
        /// Only a real change of the stored state restarts the ease. Setting an override does not
        /// pass through this setter, so it switches direction without resetting storedGley or the
        /// frame count.
        /// </summary>
        public HorizontalState horizontalState {
            get { return overrideHorizontalState ?? _horizontalState; }
            set {
                if (_horizontalState != value)
                {
                    storedGley = gleyOffset;
                    framesOnSameState = 0;
                }
                _horizontalState = value;
            }
        }
		public VerticalState? overrideVerticalState = null;
		/// <summary>
		/// Writes always go to _verticalState, but reads return the override while one is set, so
		/// UpdateVertical's transitions stay hidden until the override is cleared.
		/// </summary>
		private VerticalState verticalState { get { return overrideVerticalState ?? _verticalState; } set { _verticalState = value; } }

        public float gleyOffset = 0;

        public CameraManager(Object2D linkedObject, Camera2D camera)
        {
            this.cameraReference = camera;
            this.linkedObject = linkedObject;
            offset = Vector2.Zero;
        }

		public void Update()
		{
            // The bounds must be refreshed first, because both UpdateHorizontal and UpdateVertical
            // test the object against bands cut from them.
            screenArea = cameraReference.GetCameraBounds();

            // During a cutscene the horizontal mode is frozen, but UpdateCameraPosition still
            // keeps easing toward the frozen mode's end value.
            if (!Engine.Core.CutSceneManager.onCutScene) UpdateHorizontal();

            UpdateVertical();
            UpdateShake();

            UpdateCameraPosition();

			cameraReference.shakeOffset = shakeOffset;
            cameraReference.SetPosition(cameraTargetPosition);

		}

        //funcao responsavel pela posicao que a camera ira ocupar no frame atual
		private void UpdateCameraPosition()
		{

            int mod = 120;
            framesOnSameState += 1;
            framesOnSameState = Math.Min(framesOnSameState, mod);

            switch (horizontalState)
            {
                case HorizontalState.FORWARD: 
                    // Uses the usual (time, start, change, duration) ease, so at frame 120 the
                    // result is storedGley + (90 - storedGley) = 90 whatever the start. For
                    // example, starting from -90 the change covers 180 units.
                    gleyOffset = storedGley + (float)Tween.QuadEaseIn(framesOnSameState, 0, 90 - storedGley, mod);
                    break;
				case HorizontalState.BACKWARDS:
                    // Ends at storedGley - (90 + storedGley) = -90, so the view leads 90 units to
                    // the left.
                    gleyOffset = storedGley - (float)Tween.QuadEaseIn(framesOnSameState, 0, 90 + storedGley, mod);
					break;
                case HorizontalState.CENTERED:
                    // Eases whatever lead remains back to 0.
                    gleyOffset = storedGley + (float)Tween.QuadEaseIn(framesOnSameState, 0, 0 - storedGley, mod);
					break;
            }
            cameraTargetPosition.X = linkedObject.Position.X + gleyOffset;

			switch (verticalState)
			{
				case VerticalState.UPWARDS:
                    // Taking the smaller of the two means the camera only moves up in this mode,
                    // never back down. Example: object Y 500 and camera Y 480 give min(468, 480) =
                    // 468.
                    cameraTargetPosition.Y = Math.Min(linkedObject.Position.Y - 32, cameraReference.position.Y);
					break;
                case VerticalState.DOWNWARDS:
                    // The mirror case: the camera only moves down while in DOWNWARDS mode.
                    cameraTargetPosition.Y = Math.Max(linkedObject.Position.Y + 32, cameraReference.position.Y);
					break;
                case VerticalState.CENTERED:
                    cameraTargetPosition.Y = linkedObject.Position.Y;
					break;
			}

            // Added after both axes are settled, so the offset shifts the final target and is not
            // eased.
            cameraTargetPosition += offset;
		}

        public void DrawDebug(SpriteBatch batch)
        {
        }

        /// <summary>
        /// Every call adds a separate shake. The axis flags, however, are replaced by the latest
        /// call and apply to all shakes still running.
        /// </summary>
        public void ShakeCamera(int duration, float intensity, bool horizontalOnly = false, bool verticalOnly = false)
        {
            shakeList.Add(new Shake(duration, intensity));
            this.verticalOnly = verticalOnly;
            this.horizontalOnly = horizontalOnly;
        }

        private void UpdateShake()
        {
            if (shakeList.Count > 0)
            {
                float biggestIntensity = 0;
                for (int i = 0; i < shakeList.Count(); i++)
                {
                    // The counter is decremented and the intensity is read before removal, so a
                    // shake still counts on its final frame. The i-- keeps the next element from
                    // being skipped after RemoveAt.
                    shakeList[i].shakeCounter -= 1;
                    biggestIntensity = (shakeList[i].intensity > biggestIntensity) ? shakeList[i].intensity : biggestIntensity;
                    if (shakeList[i].shakeCounter <= 0)
                    {
                        shakeList.RemoveAt(i);
                        i--;
                    }
                }
                if (!verticalOnly) shakeOffset.X = RNG.NextFloat(-biggestIntensity, biggestIntensity);
                if (!horizontalOnly) shakeOffset.Y = RNG.NextFloat(-biggestIntensity, biggestIntensity);
            }
            else
            {
                // This branch runs one frame after the last shake expires. Only then does the
                // offset return to zero and the axis flags reset.
                shakeOffset = Vector2.Zero;
                this.horizontalOnly = false;
                this.verticalOnly = false;
            }
        }
	
        void UpdateHorizontal()
        {
			switch (horizontalState)
			{
				case HorizontalState.FORWARD:
					// The left third of the screen. The mode flips to BACKWARDS when a Hero
					// touches this band while facing left, or moves left faster than 1 unit per
					// frame. Either test alone is enough.
					Rectangle leftScreenCollisionBounds = new Rectangle(screenArea.X, screenArea.Y, screenArea.Width / 3, screenArea.Height);
					if (linkedObject is Hero && linkedObject.collisionBounds.Intersects(leftScreenCollisionBounds) &&
						((linkedObject as Hero).animation.flip == Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally))
					{
						horizontalState = HorizontalState.BACKWARDS;
					}
					debugRekt = leftScreenCollisionBounds;
					if (linkedObject is Hero && (linkedObject as Hero).Velocity.X < -1f)
					{
						horizontalState = HorizontalState.BACKWARDS;
					}
					break;
				case HorizontalState.BACKWARDS:
					// A 220-pixel strip at the right edge is the matching trigger for returning to
					// FORWARD. CENTERED has no case here, so once set it stays until something
					// outside this method changes it.
					int backThreshold = 220;
					Rectangle rightScreenCollisionBounds = new Rectangle(screenArea.X + screenArea.Width - backThreshold, screenArea.Y, backThreshold, screenArea.Height);
					if (linkedObject is Hero && linkedObject.collisionBounds.Intersects(rightScreenCollisionBounds) &&
						((linkedObject as Hero).animation.flip == Microsoft.Xna.Framework.Graphics.SpriteEffects.None))
					{
						horizontalState = HorizontalState.FORWARD;
					}
                    if (linkedObject is Hero && (linkedObject as Hero).Velocity.X > 1f)
					{
						horizontalState = HorizontalState.FORWARD;
					}
                    debugRekt = rightScreenCollisionBounds;
					break;
			}
        }

		void UpdateVertical()
		{
			switch (verticalState)
			{
				case VerticalState.UPWARDS:
					// The bottom sixteenth of the screen. For a height of 360 the band starts at Y
					// + 337 (337.5 truncated) and is 22 pixels tall.
					Rectangle upScreenCollisionBounds = new Rectangle(screenArea.X, screenArea.Y + (int)(screenArea.Height * ((float)15 / 16)), screenArea.Width, screenArea.Height / 16);
					if (linkedObject.collisionBounds.Intersects(upScreenCollisionBounds))
					{
						verticalState = VerticalState.DOWNWARDS;
					}
                    debugRekt = upScreenCollisionBounds;
					break;
				case VerticalState.DOWNWARDS:
					// The top eighth of the screen. Reaching it while in DOWNWARDS switches to
					// UPWARDS, so the vertical mode toggles between the two edge bands.
					Rectangle downScreenCollisionBounds = new Rectangle(screenArea.X, screenArea.Y, screenArea.Width, screenArea.Height / 8);
					if (linkedObject.collisionBounds.Intersects(downScreenCollisionBounds))
					{
						verticalState = VerticalState.UPWARDS;
					}
                    debugRekt = downScreenCollisionBounds;
					break;
			}
		}
    }
}
