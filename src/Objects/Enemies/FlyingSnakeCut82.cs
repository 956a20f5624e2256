/*
 * Builds a flying snake on the aeroSnake sheet that starts in hurt and hovers, bobbing on a cosine
 * path around Y 584. Its other states have empty updates. It has 2 HP, no gravity and no drops,
 * and groundStart decides whether it collides with solids.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Objects.GameObjects;
using MelneTia.Core;
using MelneTia.Scenes;
namespace MelneTia.Objects.Enemies
{
    class FlyingSnakeCut82 : Enemy
    {
        public FlyingSnakeCut82(String path, bool groundStart, Vector2 position, String onTransformSwitch, int firstWaypoint = 0):base(null, new Animation(Loader.LoadTexture("Enemies/aeroSnake", Loader.ContentGroup.LEVEL)))
        {
            this.groundStart = groundStart;
            pathName = path;
            Position = position + new Vector2(16, 16);
            //FLY
            animation.AddAnimationC("fly", 64, 60, 24, 5, Animation.LoopType.InfiniteLoop, 0, 0);
            // The delegate passed with wait calls ChangeState("fly").
            animation.AddAnimationC("wait", 64, 64, 1, 45, Animation.LoopType.FixedLastFrame, 0, 120, 0, 0, delegate { ChangeState("fly", true); });
            animation.AddAnimationC("hurt", 64, 60, 1, 24, Animation.LoopType.FixedLastFrame, 0, 60);
            animation.AddAnimationC("ground", 64, 64, 6, 6, Animation.LoopType.InfiniteLoop, 0, 120);

            AddState("fly", delegate
            {

            });
            // Random starting phase, so copies do not bob in step.
            idlevariation = RNG.NextFloat() * (float)Math.PI;

            AddState("hurt", delegate
            {
                // At 0.024 per update, a full cycle takes about 262 updates, with Y ranging from
                // 582 to 586.
                idlevariation += 0.024f;
                Position.Y = 584 + (float)Math.Cos(idlevariation) * 2;
            });
            AddState("ground", delegate
            {

            });
            AddState("wait", delegate
            {
            });
            // A true groundStart means solid collision is on from the start.
            collidesWithSolid = groundStart;
            ChangeState("hurt", true);

            spriteLayer = 1;

            this.firstWaypoint = firstWaypoint;

            HP = 2;
            ApplyGravity = false;
        }

        List<Vector2> path;

        String pathName;
        bool beamAdded = false;
        float sinCount = 0;
        int firstWaypoint;
        bool groundStart = false;
        Switch onTransformSwitch;
        float idlevariation;

        public override string CalculateDrops()
        {
            return "NoDrop";
        }
    }
}
