/*
 * Plays frame-based sprite animations cut from one sprite sheet and draws the current frame with
 * MonoGame's SpriteBatch. Named clips are registered into animationList by the Add methods, and
 * SetAnimation then copies one into currentAnimation and resets the playback counters. Each Update
 * call moves timeCounter by Speed and handles the end of the clip according to its LoopType. It
 * then picks currentFrame and stores the matching sheet rectangle in source. Most Draw methods
 * only read source and the display fields, so Update must run at least once after SetAnimation
 * before the right frame is drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Core
{
    public class Animation
    {
        /// <summary>
        /// One registered clip, held by value: SetAnimation copies it out of animationList, so
        /// flags set on currentAnimation, such as isFinished, never reach the dictionary entry.
        /// </summary>
        public struct AnimationStructure 
        {
            public string name; 
            public Vector2 frameSize;
            /// <summary>
            /// Top-left pixel of the clip's first frame on the sheet.
            /// </summary>
            public Vector2 sheetPosition;
            public int numFrames;
            /// <summary>
            /// Ticks per frame when no duration array is used; it stays 0 for clips built from
            /// framesAndDurations.
            /// </summary>
            public int frameDuration;
            public LoopType loop;
            public bool isFinished;
            public Vector2 offset;
            /// <summary>
            /// Maps each playback step to a sheet column counted from sheetPosition, so frames can
            /// repeat or run out of order.
            /// </summary>
            public int[] frameArray;
            public bool usesFrameArray;
            public bool usesDurationArray;
            public Action OnFinishAnimation;
            /// <summary>
            /// Total ticks in one pass: numFrames times frameDuration, or the sum of the durations
            /// in framesAndDurations.
            /// </summary>
            public int animationDuration;
            /// <summary>
            /// X is the sheet frame index and Y is how many ticks that frame is shown.
            /// </summary>
            public Point[] framesAndDurations;
        }
        /// <summary>
        /// InfiniteLoop restarts at the end; LoopOnce stops Update and hides the sprite in Draw;
        /// FixedLastFrame stops Update and keeps drawing the last frame.
        /// </summary>
        public enum LoopType
        {
            InfiniteLoop,
            LoopOnce,
            FixedLastFrame,
        }
        /// <summary>
        /// Recomputed by each Update from the clip's offset, negated on an axis the sprite is
        /// flipped on.
        /// </summary>
        public Vector2 offset;
        /// <summary>
        /// Multiplied into drawColor at draw time.
        /// </summary>
        public float alpha = 1f;
        public bool invertAnimation;
        public Vector2 scale = Vector2.One;
        public bool visible = true;
        public Texture2D spriteSheet;
        /// <summary>
        /// Clips by name; filled by the Add methods and read by SetAnimation.
        /// </summary>
        public Dictionary<string, AnimationStructure> animationList = new Dictionary<string, AnimationStructure>();
        /// <summary>
        /// Copy of the playing clip; Update acts on its isFinished flag and callback.
        /// </summary>
        public AnimationStructure currentAnimation;
        /// <summary>
        /// Added to or subtracted from timeCounter once per Update call, so playback is counted in
        /// calls, not in elapsed time.
        /// </summary>
        public float Speed = 1f;
        /// <summary>
        /// Position in the current clip, in ticks; it is fractional when Speed is.
        /// </summary>
        public float timeCounter;
        public int currentFrame;
        public float rotation;
        public Vector2 origin = Vector2.Zero;
        public SpriteEffects flip;
        public bool flippedHorizontally
        {
            get { return (flip == SpriteEffects.FlipHorizontally); }
            set { flip = value ? SpriteEffects.FlipHorizontally : SpriteEffects.None; }
        }
        public Color drawColor = Color.White;
        /// <summary>
        /// Sheet rectangle of the frame to draw, written by CalculateSource.
        /// </summary>
        public Rectangle source;
        /// <summary>
        /// Set only when a forward FixedLastFrame clip reaches its end; cleared by SetAnimation.
        /// </summary>
        public bool animationEnded;
        /// <summary>
        /// Write-only shortcut that sets both scale axes to the same value.
        /// </summary>
        public float Scales
        {
            set
            {
                scale.X = value;
                scale.Y = value;
            }
        }
        /// <summary>
        /// Pixels between neighbouring frames on the sheet, added to each frame step in
        /// CalculateSource.
        /// </summary>
        public int spacing;
        public Animation(Texture2D spriteSheet)
        {
            this.spriteSheet = spriteSheet;
        }

        public void AddAnimation(string animationName, int frameWidth, int frameHeight, int numFrames, int frameDuration, LoopType loop, int frameNumberX = 0, int frameNumberY = 0, int offsetX = 0, int offsetY = 0, Action onFinishAnimation = null)
        {
            AnimationStructure animation = new AnimationStructure();
            
            animation.name = animationName;
            animation.loop = loop;
            animation.numFrames = numFrames;
            animation.frameSize = new Vector2(frameWidth, frameHeight);
            // Frame coordinates here are grid cells, not pixels: 32x48 frames with cell (2,1)
            // start at pixel (64,48). Dictionary.Add throws if the name is already registered.
            animation.sheetPosition = (animation.frameSize * new Vector2(frameNumberX, frameNumberY));
            animation.frameDuration = frameDuration;
            animation.offset = new Vector2(offsetX, offsetY);
            animation.OnFinishAnimation = onFinishAnimation;
            animation.animationDuration = animation.numFrames * animation.frameDuration;
            animationList.Add(animationName, animation);
        }
        public void AddAnimationC(string animationName, int frameWidth, int frameHeight, int numFrames, int frameDuration, LoopType loop = LoopType.InfiniteLoop, int frameCoordX = 0, int frameCoordY = 0, int offsetX = 0, int offsetY = 0, Action onFinishAnimation = null)
        {
            // An existing name is kept silently, unlike AddAnimation, which throws; frameCoordX
            // and frameCoordY are pixels.
            if (!animationList.Keys.Contains(animationName))
            {
                AnimationStructure animation = new AnimationStructure();

                animation.name = animationName;
                animation.loop = loop;
                animation.numFrames = numFrames;
                animation.frameSize = new Vector2(frameWidth, frameHeight);
                animation.sheetPosition = new Vector2(frameCoordX, frameCoordY);
                animation.frameDuration = frameDuration;
                animation.offset = new Vector2(offsetX, offsetY);
                animation.OnFinishAnimation = onFinishAnimation;
                animation.animationDuration = animation.numFrames * animation.frameDuration;
                animationList.Add(animationName, animation);
            }
        }
        public void AddAnimationC(string animationName, Rectangle animationRectangle, int numFrames, int frameDuration, LoopType loop, int offsetX = 0, int offsetY = 0, Action onFinishAnimation = null)
        {
            if (!animationList.Keys.Contains(animationName))
            {
                AnimationStructure animation = new AnimationStructure();

                animation.name = animationName;
                animation.loop = loop;
                animation.numFrames = numFrames;
                // The rectangle holds all frames side by side and its width is split with integer
                // division. A 100-pixel strip of 3 frames gives 33-pixel frames, and numFrames 0
                // throws.
                animation.frameSize = new Vector2(animationRectangle.Width/numFrames, animationRectangle.Height);
                animation.sheetPosition = new Vector2(animationRectangle.X, animationRectangle.Y);
                animation.frameDuration = frameDuration;
                animation.offset = new Vector2(offsetX, offsetY);
                animation.OnFinishAnimation = onFinishAnimation;
                animation.animationDuration = animation.numFrames * animation.frameDuration;
                animationList.Add(animationName, animation);
            }
        }
        public void AddAnimationC(string animationName, int frameWidth, int frameHeight, int[] frameArray, int frameDuration, LoopType loop = LoopType.InfiniteLoop, int frameCoordX = 0, int frameCoordY = 0, int offsetX = 0, int offsetY = 0, Action onFinishAnimation = null)
        {   
            AnimationStructure animation = new AnimationStructure();
            
            animation.name = animationName;
            animation.loop = loop;
            // The frame count comes from the length of frameArray. There is no duplicate check, so
            // a repeated name throws in Add.
            animation.numFrames = frameArray.Count();
            animation.frameSize = new Vector2(frameWidth, frameHeight);
            animation.sheetPosition = new Vector2(frameCoordX, frameCoordY);
            animation.frameDuration = frameDuration;
            animation.offset = new Vector2(offsetX, offsetY);
            animation.frameArray = frameArray;
            animation.usesFrameArray = true;
            animation.OnFinishAnimation = onFinishAnimation;
            animation.animationDuration = animation.numFrames * animation.frameDuration;
            animationList.Add(animationName, animation);
        }
        public void AddAnimationC(string animationName, Rectangle animationRectangle, int numFrames, int[] frameArray, int frameDuration, LoopType loop, int offsetX = 0, int offsetY = 0, Action onFinishAnimation = null)
        {
            AnimationStructure animation = new AnimationStructure();

            animation.name = animationName;
            animation.loop = loop;
            // numFrames here only sizes each frame from the rectangle; the clip length is the
            // length of frameArray.
            animation.numFrames = frameArray.Count();
            animation.frameSize = new Vector2(animationRectangle.Width / numFrames, animationRectangle.Height);
            animation.sheetPosition = new Vector2(animationRectangle.X, animationRectangle.Y);
            animation.frameDuration = frameDuration;
            animation.offset = new Vector2(offsetX, offsetY);
            animation.frameArray = frameArray;
            animation.usesFrameArray = true;
            animation.OnFinishAnimation = onFinishAnimation;
            animation.animationDuration = animation.numFrames * animation.frameDuration;
            animationList.Add(animationName, animation);
        }
        public void AddAnimationC(string animationName, int frameWidth, int frameHeight, Point[] framesAndDurations, LoopType loop, int frameCoordX = 0, int frameCoordY = 0, int offsetX = 0, int offsetY = 0, Action onFinishAnimation = null, int uselessParam1 = 0)
        {
            AnimationStructure animation = new AnimationStructure();

            animation.name = animationName;
            animation.loop = loop;
            animation.numFrames = framesAndDurations.Count();
            animation.frameSize = new Vector2(frameWidth, frameHeight);
            animation.sheetPosition = new Vector2(frameCoordX, frameCoordY);
            animation.framesAndDurations = framesAndDurations;
            animation.offset = new Vector2(offsetX, offsetY);
            animation.usesDurationArray = true;
            animation.OnFinishAnimation = onFinishAnimation;
            // The duration is the sum of the per-frame ticks, so {(0,3),(2,5)} gives 8.
            // frameDuration stays 0 because Update uses CalculateCurrentFrame for these clips.
            animation.animationDuration = 0;
            foreach (Point point in framesAndDurations)
            { animation.animationDuration += (point.Y); }

            animationList.Add(animationName, animation);
        }
        public void AddAnimationC(string animationName, Rectangle animationRectangle, int numFrames, Point[] framesAndDurations, LoopType loop, int offsetX = 0, int offsetY = 0, Action onFinishAnimation = null, int uselessParam1 = 0)
        {
            AnimationStructure animation = new AnimationStructure();

            animation.name = animationName;
            animation.loop = loop;
            animation.numFrames = framesAndDurations.Count();
            // numFrames only divides the rectangle width to get the frame width; frame indexes and
            // timing come from framesAndDurations.
            animation.frameSize = new Vector2(animationRectangle.Width / numFrames, animationRectangle.Height);
            animation.sheetPosition = new Vector2(animationRectangle.X, animationRectangle.Y);
            animation.framesAndDurations = framesAndDurations;
            animation.offset = new Vector2(offsetX, offsetY);
            animation.usesDurationArray = true;
            animation.OnFinishAnimation = onFinishAnimation;
            animation.animationDuration = 0;
            foreach (Point point in framesAndDurations)
            { animation.animationDuration += ((point.Y)); }

            animationList.Add(animationName, animation);
        }

        /// <summary>
        /// Switches only when the name differs or forceChange is set, and returns whether it did.
        /// The default currentAnimation has a null name, so the first call with any name switches,
        /// and an unknown name throws from the dictionary indexer. Restarting a finished clip of
        /// the same name needs forceChange, which re-copies the entry with isFinished false. The
        /// call also clears invertAnimation, so reverse playback must be set afterwards.
        /// </summary>
        public bool SetAnimation(string animationName, bool forceChange = false)
        {
            if (currentAnimation.name != animationName || forceChange == true)
            {
                currentAnimation = animationList[animationName];
                timeCounter = 0;
                currentFrame = 0;
                invertAnimation = false;
                animationEnded = false;
                return true;
            }
            return false;
        }

        public void Update()
        {
            // A finished clip freezes here: no counter moves and source keeps its last value.
            if (currentAnimation.isFinished)
            {
                return;
            }

            // These are equality tests, so a flip value combining horizontal and vertical negates
            // neither axis.
            int signalH = ((flip == SpriteEffects.FlipHorizontally)) ? -1 : 1;
            int signalV = ((flip == SpriteEffects.FlipVertically)) ? -1 : 1;
            offset.X = currentAnimation.offset.X * signalH;
            offset.Y = currentAnimation.offset.Y * signalV;
            // Animaçăo Inversa
            if (!invertAnimation)
            {
                timeCounter += 1 * Speed;
            }
            else
                timeCounter -= 1 * Speed;
            // Loop Animation
            if (!invertAnimation)
            {
                // Forward end: with 4 frames of 5 ticks the duration is 20, so frames 0..3 show
                // for counters 0..19. On reaching 20 the counter resets to 0, which drops any
                // overshoot when Speed is above 1.
                if (timeCounter >= currentAnimation.animationDuration)
                {
                    if (currentAnimation.loop != LoopType.InfiniteLoop)
                    {
                        // The callback runs once, on the tick that sets isFinished, because the
                        // early return above stops later calls.
                        currentAnimation.isFinished = true;
                        if (currentAnimation.OnFinishAnimation != null)
                        {
                            currentAnimation.OnFinishAnimation();
                        }
                        if (currentAnimation.loop == LoopType.FixedLastFrame)
                        {
                            // Returning skips the frame recompute below, so source stays on the
                            // last frame shown.
                            animationEnded = true;
                            return;
                        }
                    }

                    // Reached by InfiniteLoop and LoopOnce; for LoopOnce the frame becomes 0, but
                    // Draw no longer shows it.
                    timeCounter = 0;
                }
            }
            else if (timeCounter <= 0)
            {
                if (currentAnimation.loop != LoopType.InfiniteLoop)
                {
                    currentAnimation.isFinished = true;
                    if (currentAnimation.OnFinishAnimation != null)
                    {
                        currentAnimation.OnFinishAnimation();
                    }
                    if (currentAnimation.loop == LoopType.FixedLastFrame)
                    {
                        return;
                    }
                }
                // Reverse wrap to the last tick: with duration 20 the counter becomes 19, which is
                // frame 3. A reversed clip starting from SetAnimation's 0 wraps here on its first
                // Update.
                timeCounter = (currentAnimation.animationDuration) - 1;
            }

            if (currentAnimation.usesDurationArray)
            {
                CalculateCurrentFrame();
            }
            else
            {
                // The counter is truncated before the integer division, so 4.5 ticks with
                // frameDuration 5 gives frame 0.
                currentFrame = ((int)timeCounter / currentAnimation.frameDuration);
            }
            CalculateSource(currentFrame);
        }

        /// <summary>
        /// Turns a frame number into a sheet rectangle. It steps right from sheetPosition by frame
        /// width plus spacing, then wraps any position past lineLength onto the following rows, one
        /// frame height per row.
        /// </summary>
        private void CalculateSource(int animationFrame)
        {
            int positionX;
            if (currentAnimation.usesFrameArray)
            {
                // For frame-array clips the argument is a playback step, looked up in frameArray
                // to get the sheet column.
                positionX = (int)(currentAnimation.sheetPosition.X + (currentAnimation.frameArray[animationFrame] * (currentAnimation.frameSize.X + spacing)));
            }
            else if (currentAnimation.usesDurationArray)
            {
                // Here animationFrame is already the sheet index taken from framesAndDurations.
                positionX = (int)(currentAnimation.sheetPosition.X + (animationFrame * (currentAnimation.frameSize.X + spacing)));
            }
            else
            {
                positionX = (int)(currentAnimation.sheetPosition.X + (animationFrame * (currentAnimation.frameSize.X + spacing)));
            }

            int positionY = currentAnimation.sheetPosition.intY();
            // Row length used for wrapping, from the sheet width and the frame width through
            // RoundToMultiple.
            int lineLength = spriteSheet.Width.RoundToMultiple(currentAnimation.frameSize.intX());
            // Example: if lineLength is 128 with 32x32 frames, sheetPosition (96,0) and frame 2
            // give x 160, which wraps to row 1 (y 32) at x 32.
            positionY += (int)(((positionX / lineLength) * currentAnimation.frameSize.Y));
            positionX %= lineLength;
            source = new Rectangle(positionX, positionY, (int)currentAnimation.frameSize.X, (int)currentAnimation.frameSize.Y);
        }

        /// <summary>
        /// Keeps a running total of the durations and takes the first entry whose total exceeds
        /// timeCounter. With {(0,3),(2,5)} and a counter of 4, the total 3 is not above 4 but 8 is,
        /// so the frame is 2. If no total exceeds the counter, currentFrame keeps its previous
        /// value.
        /// </summary>
        private void CalculateCurrentFrame()
        {
            int sum = 0;
            foreach (Point point in currentAnimation.framesAndDurations)
            {
                sum += point.Y;
                if (sum > timeCounter)
                {
                    currentFrame = point.X;
                    return;
                }
            }
        }


        /// <summary>
        /// Compares only the current clip's name, whether or not the clip has finished.
        /// </summary>
        public bool Is(string name)
        {
            return currentAnimation.name == name;
        }

        /// <summary>
        /// Draws the frame computed by the last Update at position plus offset, stretched to
        /// frameSize times scale. An invisible sprite or a finished LoopOnce clip draws nothing.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Vector2 position)
        {
            if (!visible)
                return;
            if (currentAnimation.isFinished && currentAnimation.loop == LoopType.LoopOnce)
                return;
            // Position and offset are each truncated to int before they are added.
            Rectangle origDest = new Rectangle((int)position.X + (int)offset.X, (int)position.Y + (int)offset.Y, (int)(currentAnimation.frameSize.X * scale.X), (int)(currentAnimation.frameSize.Y * scale.Y));

            spriteBatch.Draw(spriteSheet, origDest, source, drawColor * alpha, rotation, origin, flip, 1f);
        }
        /// <summary>
        /// Draws a given frame number instead of the playback frame; exernalAlpha is multiplied
        /// with alpha.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Vector2 position, int frame, float exernalAlpha = 1f)
        {
            if (!visible)
                return;

            // This overwrites the shared source, so later plain Draw calls show this frame until
            // the next Update recomputes it.
            CalculateSource(frame);

            if (currentAnimation.isFinished && currentAnimation.loop == LoopType.LoopOnce)
                return;

            Rectangle origDest = new Rectangle((int)position.X + (int)offset.X, (int)position.Y + (int)offset.Y, (int)(currentAnimation.frameSize.X * scale.X), (int)(currentAnimation.frameSize.Y * scale.Y));
            spriteBatch.Draw(spriteSheet, origDest, source, drawColor * alpha * exernalAlpha, rotation, origin, flip, 1f);
        }
        /// <summary>
        /// Uses the given rotation and effects instead of the fields, for this call only; offset
        /// still carries the sign Update derived from the flip field.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Vector2 position, float overridedRotation, SpriteEffects overritedEffecs)
        {
            if (!visible)
                return;
            if (currentAnimation.isFinished && currentAnimation.loop == LoopType.LoopOnce)
                return;
            Rectangle origDest = new Rectangle((int)position.X + (int)offset.X, (int)position.Y + (int)offset.Y, (int)(currentAnimation.frameSize.X * scale.X), (int)(currentAnimation.frameSize.Y * scale.Y));

            spriteBatch.Draw(spriteSheet, origDest, source, drawColor * alpha, overridedRotation, origin, overritedEffecs, 1f);
        }
        /// <summary>
        /// Centres the scaled frame on position. A 32x32 frame at scale 2 drawn at (100,100) covers
        /// (68,68) to (132,132), before offset is added.
        /// </summary>
        public void DrawCentered(SpriteBatch spriteBatch, Vector2 position)
        {
            if (!visible)
                return;
            if (currentAnimation.isFinished && currentAnimation.loop == LoopType.LoopOnce)
                return;
            float sizeX = currentAnimation.frameSize.X * scale.X;
            float sizeY = currentAnimation.frameSize.Y * scale.Y;
            Rectangle origDest = new Rectangle((int)(position.X - ((sizeX) / 2) + (int)offset.X), (int)(position.Y - ((sizeY) / 2) + (int)offset.Y), (int)sizeX, (int)sizeY);

            spriteBatch.Draw(spriteSheet, origDest, source, drawColor * alpha, rotation, origin, flip, 1f);
        }
        public void DrawCentered(SpriteBatch spriteBatch, Vector2 position, Effect effect)
        {
            if (!visible)
                return;
            if (currentAnimation.isFinished && currentAnimation.loop == LoopType.LoopOnce)
                return;
            float sizeX = currentAnimation.frameSize.X * scale.X;
            float sizeY = currentAnimation.frameSize.Y * scale.Y;
            Rectangle origDest = new Rectangle((int)(position.X - ((sizeX) / 2) + (int)offset.X), (int)(position.Y - ((sizeY) / 2) + (int)offset.Y), (int)sizeX, (int)sizeY);
            // The frame is rendered through the effect by ApplyShader on HeroGame.Self.ExtraBatch
            // with a white tint. The returned target is drawn whole (null source) into the same
            // rectangle, so drawColor and alpha are applied only in this second draw.
            RenderTarget2D Custom = HeroGame.Self.ExtraBatch.ApplyShader(spriteSheet, source, origDest, Color.White, effect, null);
            spriteBatch.Draw(Custom, origDest, null, drawColor * alpha, rotation, origin, flip, 1f);
        }
        public void BralariaDraw(SpriteBatch spriteBatch, Vector2 position)
        {
            if (!visible)
                return;
            if (currentAnimation.isFinished && currentAnimation.loop == LoopType.LoopOnce)
                return;
            
            // Draws at position with scale passed straight to SpriteBatch instead of sizing a
            // destination rectangle; offset is not added.
            spriteBatch.Draw(spriteSheet, position,source, drawColor * alpha, rotation, origin, scale, flip, 1f);
        }
    }
}
