using System;
using System.Collections.Generic;
using MelneTia.Engine.Tilemap;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;

namespace MelneTia
{
    internal static class Physics
    {
        public static Vector2 gravity = new Vector2(0f, 0.25f);

        // Tiles: empurra o objeto para fora dos tiles sólidos, semi-sólidos (só de cima) e rampas
        public static void Collide(Tilemap tilemap, Object2D obj, bool falling)
        {
            obj.CalculateCollisionBounds();
            obj.collided[Object2D.Facing.UP] = false;
            obj.collided[Object2D.Facing.DOWN] = false;
            obj.collided[Object2D.Facing.LEFT] = false;
            obj.collided[Object2D.Facing.RIGHT] = false;

            if (!obj.collidesWithSolid || obj.ignoresCollision || obj.kill || tilemap == null || tilemap.collisionMatrix == null)
                return;

            if (obj.collisionBounds.Width <= 0 || obj.collisionBounds.Height <= 0)
                return;

            CollideSlopes(tilemap, obj);
            int dim = tilemap.tileDimension;
            Rectangle b = obj.collisionBounds;
            int x0 = (int)Math.Floor(b.Left / (float)dim), x1 = (int)Math.Floor((b.Right - 1) / (float)dim);
            int y0 = Math.Max(0, b.Top / dim), y1 = Math.Min(tilemap.height - 1, (b.Bottom - 1) / dim);
            Vector2 moved = obj.Position - obj.previousPosition;

            for (int y = y0; y <= y1; y++)
            {
                for (int x = x0; x <= x1; x++)
                {
                    int edgeX = Math.Clamp(x, 0, tilemap.width - 1);
                    Tilemap.CollisionData data = tilemap.collisionMatrix[edgeX, y];
                    data.bounds.X += (x - edgeX) * dim;
                    if (data.tileRef == null || data.isSlope || !(data.solid || data.semiSolid))
                        continue;
                    if (data.semiSolid && (!falling || obj.ignoresSemiSolid))
                        continue;
                    if (!obj.collisionBounds.Intersects(data.bounds))
                        continue;
                    Vector2 push = Separation(obj.collisionBounds, moved, data.bounds, Vector2.Zero, data.semiSolid, 2, data.semiSolid ? Sides.None : BuriedSides(tilemap, x, y));
                    if (push != Vector2.Zero)
                    {
                        Move(obj, push);
                        obj.OnCollide(data.tileRef);
                    }
                }
            }

            // caindo e apoiado no topo de um tile sem entrar nele também colide por baixo: a queda zera no PostUpdate
            Rectangle f = obj.collisionBounds;
            if (!falling || moved.Y < 0 || f.Bottom < 0 || f.Bottom / dim >= tilemap.height)
                return;
            for (int x = (int)Math.Floor(f.Left / (float)dim); x <= (int)Math.Floor((f.Right - 1) / (float)dim); x++)
            {
                Tilemap.CollisionData data = tilemap.collisionMatrix[Math.Clamp(x, 0, tilemap.width - 1), f.Bottom / dim];
                if (data.tileRef != null && !data.isSlope && data.bounds.Top == f.Bottom && (data.solid || data.semiSolid && !obj.ignoresSemiSolid))
                    obj.collided[Object2D.Facing.DOWN] = true;
            }
        }

        private static void CollideSlopes(Tilemap tilemap, Object2D obj)
        {
            if (obj.Position.Y < obj.previousPosition.Y)
                return;
            int dim = tilemap.tileDimension;
            Point foot = new Point(obj.collisionBounds.Center.X, obj.collisionBounds.Bottom - 1);
            Tile slope = null;
            for (int lift = 0; lift <= dim; lift++)
            {
                Point p = new Point(foot.X, foot.Y - lift);
                if (p.X < 0 || p.Y < 0 || p.X / dim >= tilemap.width || p.Y / dim >= tilemap.height)
                    return;
                Tilemap.CollisionData data = tilemap.collisionMatrix[p.X / dim, p.Y / dim];
                if (data.isSlope && Sandbox.Self.PixelCast(p, data.tileRef))
                {
                    slope = data.tileRef;
                    continue;
                }
                if (lift > 0)
                {
                    Move(obj, new Vector2(0, -lift));
                    obj.OnCollide(slope);
                }
                return;
            }
        }

        // Objetos: preenche os quadrantes do Sandbox e chama OnCollide para cada par que se toca
        public static void Collide(List<Object2D> objList)
        {
            Sandbox sandbox = Sandbox.Self;
            if (sandbox != null && sandbox.quadList != null)
            {
                foreach (List<Object2D> quad in sandbox.quadList)
                    quad.Clear();
                sandbox.externalQuad.Clear();
            }

            for (int i = 0; i < objList.Count; i++)
            {
                Object2D obj = objList[i];
                obj.collidingObjects.Clear();
                obj.CalculateCollisionBounds();
                if (sandbox != null && sandbox.quadList != null)
                    AddToQuads(sandbox, obj);
            }

            for (int i = 0; i < objList.Count; i++)
            {
                Object2D a = objList[i];
                if (!Collidable(a))
                    continue;
                for (int j = i + 1; j < objList.Count; j++)
                {
                    Object2D b = objList[j];
                    if (!Collidable(b) || !Touches(a.collisionBounds, b.collisionBounds))
                        continue;
                    if (Ignores(a, b) || Ignores(b, a))
                        continue;

                    bool aMoves = a.collidesWithSolid && (b.isSolid || b.isSemiSolid);
                    bool bMoves = b.collidesWithSolid && (a.isSolid || a.isSemiSolid);
                    if (aMoves && bMoves)
                        aMoves = (a.Position - a.previousPosition).LengthSquared() >= (b.Position - b.previousPosition).LengthSquared();
                    if (aMoves)
                        Collide(b, a);
                    else if (bMoves)
                        Collide(a, b);

                    a.collidingObjects.Add(b);
                    b.collidingObjects.Add(a);
                    a.OnCollide(b);
                    b.OnCollide(a);
                }
            }
        }

        // empurra obj para fora de solid
        public static void Collide(Object2D solid, Object2D obj)
        {
            if (!obj.collisionBounds.Intersects(solid.collisionBounds))
                return;
            bool fromAboveOnly = !solid.isSolid || solid.isSemiSolid;
            if (fromAboveOnly && obj.ignoresSemiSolid)
                return;

            Vector2 push = Separation(obj.collisionBounds, obj.Position - obj.previousPosition,
                solid.collisionBounds, solid.Position - solid.previousPosition, fromAboveOnly, 0);
            if (push == Vector2.Zero)
                return;
            Move(obj, push);

            Object2D.Facing direction = push.Y > 0 ? Object2D.Facing.DOWN : push.Y < 0 ? Object2D.Facing.UP : push.X > 0 ? Object2D.Facing.RIGHT : Object2D.Facing.LEFT;
            bool crushes = (push.Y != 0 && solid.crushesVertically) || (push.X != 0 && solid.crushesHorizontally);
            if (crushes && Sandbox.Self != null && Blocked(obj, direction))
                obj.OnCrushed(direction);
        }

        private static bool Ignores(Object2D a, Object2D b)
        {
            for (int i = 0; i < a.ignoreCollisionWith.Count; i++)
                if (a.ignoreCollisionWith[i].IsInstanceOfType(b))
                    return true;
            return a.ethereal && !b.ignoresEthereal && !b.isSolid && !b.isSemiSolid;
        }

        private static bool Collidable(Object2D obj)
        {
            return !obj.ignoresCollision && !obj.kill && obj.collisionBounds.Width > 0 && obj.collisionBounds.Height > 0;
        }

        private static bool Touches(Rectangle a, Rectangle b)
        {
            return a.Left <= b.Right && b.Left <= a.Right && a.Top <= b.Bottom && b.Top <= a.Bottom;
        }

        [Flags]
        private enum Sides { None = 0, Up = 1, Down = 2, Left = 4, Right = 8 }

        // lados de um tile sólido cobertos por outro tile sólido: nada sai por eles, então um objeto empurrado para dentro
        // do chão (um bloco que cai sobre o herói) sai pelo topo livre, e não de lado pelos tiles seguintes até abaixo do mapa.
        // Além das bordas esquerda e direita do mapa seguem as colunas da borda; acima do topo é livre, abaixo do fundo fechado.
        private static Sides BuriedSides(Tilemap tilemap, int x, int y)
        {
            Sides buried = Sides.None;
            if (y > 0 && SolidAt(tilemap, x, y - 1)) buried |= Sides.Up;
            if (y + 1 >= tilemap.height || SolidAt(tilemap, x, y + 1)) buried |= Sides.Down;
            if (SolidAt(tilemap, x - 1, y)) buried |= Sides.Left;
            if (SolidAt(tilemap, x + 1, y)) buried |= Sides.Right;
            return buried;
        }

        private static bool SolidAt(Tilemap tilemap, int x, int y)
        {
            Tilemap.CollisionData data = tilemap.collisionMatrix[Math.Clamp(x, 0, tilemap.width - 1), y];
            return data.tileRef != null && !data.isSlope && data.solid;
        }

        // deslocamento que tira r de fixedRect, escolhido pelo lado de onde r veio; step: degrau que se sobe andando;
        // buried: lados de fixedRect cobertos por outro sólido, por onde nada sai
        private static Vector2 Separation(Rectangle r, Vector2 moved, Rectangle fixedRect, Vector2 fixedMoved, bool fromAboveOnly, int step, Sides buried = Sides.None)
        {
            Vector2 rel = moved - fixedMoved;
            Rectangle prev = r;
            prev.Offset(-(int)Math.Round(rel.X), -(int)Math.Round(rel.Y));

            int up = r.Bottom - fixedRect.Top;
            if (fromAboveOnly)
                return prev.Bottom <= fixedRect.Top + 1 && rel.Y >= 0 ? new Vector2(0, -up) : Vector2.Zero;

            int down = fixedRect.Bottom - r.Top;
            int left = r.Right - fixedRect.Left;
            int right = fixedRect.Right - r.Left;

            bool upOpen = (buried & Sides.Up) == 0, downOpen = (buried & Sides.Down) == 0;
            bool leftOpen = (buried & Sides.Left) == 0, rightOpen = (buried & Sides.Right) == 0;
            bool wasAbove = upOpen && prev.Bottom <= fixedRect.Top + step, wasBelow = downOpen && prev.Top >= fixedRect.Bottom;
            bool wasLeft = leftOpen && prev.Right <= fixedRect.Left, wasRight = rightOpen && prev.Left >= fixedRect.Right;
            if (!(wasAbove || wasBelow || wasLeft || wasRight))
            {
                wasAbove = upOpen;
                wasBelow = downOpen;
                wasLeft = leftOpen;
                wasRight = rightOpen;
            }

            Vector2 best = Vector2.Zero;
            int min = int.MaxValue;
            if (wasAbove && up < min) { min = up; best = new Vector2(0, -up); }
            if (wasBelow && down < min) { min = down; best = new Vector2(0, down); }
            if (wasLeft && left < min) { min = left; best = new Vector2(-left, 0); }
            if (wasRight && right < min) { min = right; best = new Vector2(right, 0); }
            return best;
        }

        private static void Move(Object2D obj, Vector2 push)
        {
            obj.Position += push;
            obj.collisionBounds.Offset((int)push.X, (int)push.Y);
            if (push.Y < 0) obj.collided[Object2D.Facing.DOWN] = true;
            if (push.Y > 0) obj.collided[Object2D.Facing.UP] = true;
            if (push.X < 0) obj.collided[Object2D.Facing.RIGHT] = true;
            if (push.X > 0) obj.collided[Object2D.Facing.LEFT] = true;
        }

        private static bool Blocked(Object2D obj, Object2D.Facing direction)
        {
            Rectangle r = obj.collisionBounds;
            switch (direction)
            {
                case Object2D.Facing.DOWN:
                    return Sandbox.Self.PointCastSolid(new Point(r.Center.X, r.Bottom - 1), true);
                case Object2D.Facing.UP:
                    return Sandbox.Self.PointCastSolid(new Point(r.Center.X, r.Top), true);
                case Object2D.Facing.LEFT:
                    return Sandbox.Self.PointCastSolid(new Point(r.Left, r.Center.Y), true);
                default:
                    return Sandbox.Self.PointCastSolid(new Point(r.Right - 1, r.Center.Y), true);
            }
        }

        private static void AddToQuads(Sandbox sandbox, Object2D obj)
        {
            Rectangle b = obj.collisionBounds;
            if (b.Right < 0 || b.Bottom < 0 || b.Left / 512 > sandbox.numQuads.X || b.Top / 512 > sandbox.numQuads.Y)
            {
                sandbox.externalQuad.Add(obj);
                return;
            }
            int x0 = Math.Max(0, b.Left / 512), x1 = Math.Min(sandbox.numQuads.X, b.Right / 512);
            int y0 = Math.Max(0, b.Top / 512), y1 = Math.Min(sandbox.numQuads.Y, b.Bottom / 512);
            for (int x = x0; x <= x1; x++)
                for (int y = y0; y <= y1; y++)
                    sandbox.quadList[x, y].Add(obj);
            if (b.Left < 0 || b.Top < 0)
                sandbox.externalQuad.Add(obj);
        }
    }
}
