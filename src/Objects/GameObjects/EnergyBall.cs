/*
 * A hazard that travels along a template polyline, stepping toward points[0] and rotating the list
 * each time it arrives. A looping sound plays only while it is on screen. Update computes
 * finalPosition, which Draw, CalculateCollisionBounds and the hero damage in OnCollide all use.
 * Position itself stays fixed and serves only as the offset added to the path.
 */
using DumaCommon.Engine.Tilemap;
using MelneTia.Engine;
using MelneTia.Engine.Core.Objects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace MelneTia.Objects.GameObjects
{
    class EnergyBall : AnimatedObject
    {
        List<Vector2> points;
        Vector2 internalPosition;
        Vector2 finalPosition;
        float velocity;
        FMOD.Channel sound;
        
        public EnergyBall(ObjectTemplate template, Vector2 position, float velocity) : base(Loader.LoadTexture("Enemies/alienSpike",Loader.ContentGroup.LEVEL))
        {
            points = template.Polyline;
            internalPosition = points[0];
            this.Position = points[0] + position;
            animation.AddAnimationC("default", 32, 32, 4, 5, Core.Animation.LoopType.InfiniteLoop);
            animation.SetAnimation("default");
            this.velocity = velocity;
            isSolid = false;
            this.collidesWithSolid = false;
            SoundManager.CreateSound("Estrela na plataforma", @"Content/Sound/Level 8/Ato 2/Estrela na plataforma.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
            sound = SoundManager.PlaySceneSoundFX("Estrela na plataforma", true);
        }

        public override void Update(GameTime gameTime)
        {
            internalPosition = ExtensionMethods.StepTowards(internalPosition, points[0], velocity);
            if(internalPosition == points[0])
            {
                // Rotate(1) puts a different point at index 0, and that point becomes the next
                // target.
                points.Rotate(1);
            }
            finalPosition = internalPosition + Position;
            // The looping channel is paused off screen rather than stopped, so it resumes when the
            // ball comes back into view.
            sound.setPaused(!this.onScreen);
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            animation.DrawCentered(spriteBatch, finalPosition);
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = new Rectangle(ExtensionMethods.intX(finalPosition), ExtensionMethods.intY(finalPosition),16,16).CenterOnTopLeft();
        }

        public override void OnCollide(Object2D otherObject)
        {
            // Each touch deals 2 damage to the hero and passes this ball's bounds to Hurt.
            if(otherObject is Hero)
            {
                (otherObject as Hero).Hurt(2, this.collisionBounds, true);
            }
            base.OnCollide(otherObject);
        }
    }
}
