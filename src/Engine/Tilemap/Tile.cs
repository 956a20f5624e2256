/*
 * Defines the tile kinds that make up a layer, plus the tileset they read from. A Tile works out
 * its collision state from the tileset property string. It finds its hit box by scanning the
 * tileset's per-pixel collision array inside its own cell, and sets its source rectangle in the
 * tileset texture. AnimatedTile draws through an Animation shared by every tile with the same ID.
 * SlopedTile always uses a full-cell box. DisappearingTile has no collision and fades through
 * alpha, and MarkAdjacentTiles spreads a mark across linked neighbours. Tileset must be built
 * before any tile, because tiles read its properties, texture size and collision array, and its
 * DrawTile skips null and invisible tiles.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelneTia.Core;
using MelneTia.Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Engine.Tilemap {
    public class Tile {
        /// <summary>
        /// Half the tile size. It is passed to SpriteBatch.Draw so rotation and flips pivot around
        /// the tile's centre.
        /// </summary>
        protected Vector2 origin;
        public int X, Y, ID;
        public SpriteEffects flipped;
        public float angle;
        public bool solid, semiSolid, collidable;
        public bool isIce;
        public bool polyShadow;

        public bool visible = true;

        public CollisionState collisionState;

        public Rectangle bounds;

        public Rectangle source;
        public Rectangle drawBounds;

        public virtual bool castShadow { get; set; }

        public enum CollisionState {
            solid,
            semisolid,
            nonsolid, 
            ladder
        }

        public Tile(int X, int Y, uint ID, int size, Tileset tileset) {
            this.X = X;
            this.Y = Y;
            this.ID = (int)ID;

            // drawBounds is shifted by half a tile because drawing uses the centre origin. With
            // size 16 at cell (2, 3), bounds starts at (32, 48) and drawBounds at (40, 56).
            bounds = new Rectangle(X * size, Y * size, size, size);
            drawBounds = bounds;
            drawBounds.X += size / 2;
            drawBounds.Y += size / 2;
            origin = new Vector2(size/2, size/2);

            collisionState = CollisionState.nonsolid;
            // ID 0 means an empty cell and has no properties entry, so collision stays nonsolid.
            if (ID > 0) {
                isIce = tileset.properties[(int)ID - 1].isIce == "true";
                switch (tileset.properties[(int)ID - 1].solid)
                {
                    case "":
                        collisionState = CollisionState.nonsolid;
                        break;
                    case "solid":
                        collisionState = CollisionState.solid;
                        break;

                    case "semisolid":
                        collisionState = CollisionState.semisolid;
                        break;

                    // Slopes count as solid here, so the solid and collidable flags below come out
                    // true for them as well.
                    case "slope":
                        collisionState = CollisionState.solid;
                        break;
                    case "ladder":
                        collisionState = CollisionState.ladder;
                        break;

                    default:
                        collisionState = CollisionState.nonsolid;
                        break;
                }
            }

            // index is the tile's zero-based position in the tileset image and in the properties
            // array.
            int index = (int)ID - 1;

            if (index >= 0) {


                // The extremes start past each other, so the first collision pixel found sets all
                // four. With no pixel found they stay as they are.
                Point topLeftmostPixel = new Point(size, size);
                Point bottomRightmostPixel = new Point(0, 0);

                // Column is index % widthInTiles and row is index / widthInTiles, each multiplied
                // by size plus spacing. With 8 tiles per row, size 16 and spacing 1, index 10 is
                // at (34, 17).
                int px = ((int)index % tileset.widthInTiles) * (size + tileset.spacing);
                int py = ((int)index / tileset.widthInTiles) * (size + tileset.spacing);

                for (int i = 0; i < size; i++) {
                    for (int j = 0; j < size; j++) {
                        // Finds the smallest box around the pixels that collide in this tile's
                        // cell. The resulting bounds are tighter than the cell for tiles whose
                        // image does not fill it.
                        if (tileset.PixelTestCollision(px + j, py + i)) {
                            if (j < topLeftmostPixel.X) topLeftmostPixel.X = j;
                            if (i < topLeftmostPixel.Y) topLeftmostPixel.Y = i;
                            if (j > bottomRightmostPixel.X) bottomRightmostPixel.X = j;
                            if (i > bottomRightmostPixel.Y) bottomRightmostPixel.Y = i;
                        }
                    }
                }

                int rwidth = bottomRightmostPixel.X - topLeftmostPixel.X + 1;
                int rheight = bottomRightmostPixel.Y - topLeftmostPixel.Y + 1;
                

                // This happens when no pixel collided. For example, with size 16 the width is 0 -
                // 16 + 1 = -15, and the tile gets an empty hit box.
                if (rwidth < 0 || rheight < 0) {
                    bounds = Rectangle.Empty;
                }
                else if (tileset.properties[(int)ID - 1].fullBounds == "true") {
                    this.bounds = new Rectangle(X * size, Y * size, size, size);
                }
                else {
                    this.bounds = new Rectangle(X * size + topLeftmostPixel.X, Y * size + topLeftmostPixel.Y, rwidth, rheight);
                }

                int tilePosX = ((int)index % tileset.widthInTiles);
                int tilePosY = ((int)index / tileset.widthInTiles);

                // Uses the same column and row as the pixel scan, so the drawn image and the hit
                // box come from the same cell.
                this.source = new Rectangle(tilePosX * (size + tileset.spacing), tilePosY * (size + tileset.spacing), size, size);

                // Ignored tiles are never drawn, but they keep the collision state and bounds
                // worked out above.
                if (tileset.properties[index].ignore == "true") {
                    visible = false;
                    source = Rectangle.Empty;
                }

                // Tilemap.Initialize sets usesCustomLights before building any layer, so this flag
                // is already correct here. polyShadow is set only when the tileset's tiles map has
                // an object group for this tile.
                if (Tilemap.usesCustomLights) {
                    castShadow = tileset.properties[(int)ID - 1].castShadow == "true";
                    if (castShadow) {
                        if (tileset.template.tiles.ContainsKey((ID-1).ToString())) {
                            if (tileset.template.tiles[(ID - 1).ToString()].objectgroup != null) {
                                polyShadow = true;
                            }
                        }
                    }
                }
            }
            else {
                visible = false;
                source = Rectangle.Empty;
                bounds = Rectangle.Empty;
            }

            
            // Derived last, so they match the collision state set above. Ladders end up neither
            // solid nor collidable.
            solid = collisionState == CollisionState.solid;
            semiSolid = collisionState == CollisionState.semisolid;

            collidable = solid | semiSolid;
        }


        /// <summary>
        /// Tilemap.tileAlpha scales every tile's opacity together. The debug outlines show the
        /// collision bounds, not the drawn area.
        /// </summary>
        public virtual void DrawTile(SpriteBatch spriteBatch, Texture2D tileset) {

            spriteBatch.Draw(tileset, drawBounds, source, Color.White * Tilemap.tileAlpha, angle, origin, flipped, 0);

            if (HeroGame.DrawDebug && HeroGame.DebugMode) {
                if (solid) {
                    spriteBatch.DrawRectangle(bounds, Color.HotPink);
                }
                else if (semiSolid) {
                    spriteBatch.DrawRectangle(bounds, Color.CadetBlue);
                }
            }
        }
    }

    /// <summary>
    /// Does not draw its own slice of the texture. It draws the shared Animation that Tileset keys
    /// by this tile ID, and Tilemap.Update advances it once per frame for all tiles with that ID.
    /// </summary>
    public class AnimatedTile : Tile {
        private Tileset reference;
        public AnimatedTile(int X, int Y, uint ID, int size, Tileset tileset) : base(X, Y, ID, size, tileset) {
            this.reference = tileset;
        }

        public override void DrawTile(SpriteBatch spriteBatch, Texture2D tileset) {
            // The animation object is shared, so alpha is set again on every draw.
            reference.animatedTiles[this.ID].alpha = Tilemap.tileAlpha;
            // drawBounds has width and height equal to the tile size, so this passes the cell's
            // top-left pixel rather than its centre.
            reference.animatedTiles[this.ID].Draw(spriteBatch,  new Vector2(X * drawBounds.Width, Y * drawBounds.Height), angle, flipped);
            if (HeroGame.DrawDebug) {
                spriteBatch.DrawRectangle(bounds, Color.Red);
            }
        }
    }

    public class SlopedTile : Tile {

        public Vector2 collisionPoint;
        /// <summary>
        /// Forces collidable and a full-cell box whatever the pixel scan found. Tilemap's collision
        /// matrix recognises this type and marks the cell as a slope.
        /// </summary>
        public SlopedTile(int x, int y, uint ID, int size, Tileset tileset) : base(x, y, ID, size, tileset) {
            collidable = true;
            ID -= 1;
            bounds = new Rectangle(x * size, y * size, size, size);
        }
    }


    public class DisappearingTile : Tile {
        public float alpha = 1;
        public float multiplier = 1;
        public bool marked;
        public DisappearingTile leftTile, rightTile, downTile, upTile;

        /// <summary>
        /// A tile that has started to fade stops casting a shadow. Only full alpha counts.
        /// </summary>
        public override bool castShadow {
            get {
                return base.castShadow && alpha >= 1f;
            }

            set {
                base.castShadow = value;
            }
        }

        /// <summary>
        /// Clears every collision flag the base constructor set, so a disappearing tile never
        /// blocks movement.
        /// </summary>
        public DisappearingTile(int X, int Y, uint ID, int size, Tileset set, bool isMirage) : base(X, Y, ID, size, set) {
            collisionState = CollisionState.nonsolid;
            this.solid = this.semiSolid = this.collidable = false;
            drawBounds = new Rectangle(X * size + size/2, Y * size + size/2, size, size);
            // For mirage layers the box is the whole cell instead of the scanned pixel box.
            if (isMirage) {
                bounds = new Rectangle(X * size, Y * size, size, size);
            }
        }

        public override void DrawTile(SpriteBatch spriteBatch, Texture2D tileset) {

            spriteBatch.Draw(tileset, drawBounds, source, Color.White * alpha * Tilemap.tileAlpha, angle, origin, flipped, 0);

            if (HeroGame.DrawDebug) {
                spriteBatch.DrawRectangle(bounds, Color.Lerp(Color.Red, Color.BlueViolet, alpha));
            }
        }

        /// <summary>
        /// Recursively sets marked on this tile and on linked neighbours. The marked flag stops
        /// each tile from being processed twice. ignore holds the direction a tile was reached
        /// through: 1 left, 2 right, 3 up, 4 down. The tile then does not follow its own link in
        /// that direction.
        /// </summary>
        public void MarkAdjacentTiles(int ignore) {
            if (marked)
                return;
            marked = true;
            // A tile reached through leftTile receives 1. So from that tile the walk goes right,
            // up and down, and the right step leads back to the tile that is already marked.
            if (ignore != 1) {
                if (leftTile != null) {
                    if (!leftTile.marked) {
                        leftTile.MarkAdjacentTiles(1);
                    }
                }
            }
            if (ignore != 2) {
                if (rightTile != null) {
                    if (!rightTile.marked) {
                        rightTile.MarkAdjacentTiles(2);
                    }
                }
            }
            if (ignore != 3) {
                if (upTile != null) {
                    if (!upTile.marked) {
                        upTile.MarkAdjacentTiles(3);
                    }
                }
            }
            if (ignore != 4) {
                if (downTile != null) {
                    if (!downTile.marked) {
                        downTile.MarkAdjacentTiles(4);
                    }
                }
            }
        }

        /// <summary>
        /// Same walk as the other overload, but each tile also stores a fade multiplier based on
        /// its distance from initialPoint.
        /// </summary>
        public void MarkAdjacentTiles(int ignore, Vector2 initialPoint) {
            if (marked)
                return;
            // Distance is divided by 300 and clamped to 0–0.85. For example, 150 pixels gives 0.5,
            // and 600 pixels clamps to 0.85, giving a multiplier of 0.15.
            multiplier = 1f - MathHelper.Clamp(Vector2.Distance(initialPoint, new Vector2(drawBounds.Center.X, drawBounds.Center.Y))/300, 0, 0.85f);

            marked = true;
            if (ignore != 1) {
                if (leftTile != null) {
                    if (!leftTile.marked) {
                        leftTile.MarkAdjacentTiles(1, initialPoint);
                    }
                }
            }
            if (ignore != 2) {
                if (rightTile != null) {
                    if (!rightTile.marked) {
                        rightTile.MarkAdjacentTiles(2, initialPoint);
                    }
                }
            }
            if (ignore != 3) {
                if (upTile != null) {
                    if (!upTile.marked) {
                        upTile.MarkAdjacentTiles(3, initialPoint);
                    }
                }
            }
            if (ignore != 4) {
                if (downTile != null) {
                    if (!downTile.marked) {
                        downTile.MarkAdjacentTiles(4, initialPoint);
                    }
                }
            }
        }
    }



    /// <summary>
    /// Holds the tileset texture, one property record per tile position, the shared tile animations
    /// and the per-pixel collision array.
    /// </summary>
    public class Tileset {
        public int imageWidth, imageHeight, margin, spacing, tileHeight, tileWidth;
        public int firstgID, widthInTiles, heightInTiles;
        public DumaCommon.Engine.Tilemap.TilePropertyTemplate[] properties;
        public List<int> animatedTileIDs = new List<int>();
        public Dictionary<int, Animation> animatedTiles = new Dictionary<int, Animation>();
        public DumaCommon.Engine.Tilemap.TilesetTemplate template;
        public string name;
        /// <summary>
        /// One flag per pixel of the whole tileset image, stored row-major with imageWidth pixels
        /// per row.
        /// </summary>
        public bool[] pixelCollisionData;
        public Texture2D texture;

        public Tileset(DumaCommon.Engine.Tilemap.TilesetTemplate t, string path, bool[] collisionData) {

            tileHeight = t.tileheight;
            tileWidth = t.tilewidth;
            firstgID = t.firstgid;
            name = t.name;
            margin = t.margin;
            spacing = t.spacing;

            this.template = t;

            // The texture has to load first, because the tile counts below come from its pixel
            // size.
            this.texture = Loader.LoadTexture(path + Path.GetFileNameWithoutExtension(t.image), Loader.ContentGroup.LEVEL);
            imageWidth = texture.Width;
            imageHeight = texture.Height;

            // Spacing is added once because the last column has none after it. For example, a
            // 136-pixel image with 16-pixel tiles and spacing 1 gives 137 / 17 = 8 columns.
            widthInTiles = (imageWidth + spacing) / (tileWidth + spacing);
            heightInTiles = (imageHeight + spacing) / (tileHeight + spacing);

            properties = new DumaCommon.Engine.Tilemap.TilePropertyTemplate[widthInTiles * heightInTiles];
            // Every slot gets a record, with defaults where the map gives none. This lets tiles
            // index properties without checking for a missing key.
            for (int i = 0; i < properties.Length; i++) {
                if (t.tileproperties.ContainsKey(i.ToString()))
                    properties[i] = t.tileproperties[i.ToString()];
                else
                    properties[i] = new DumaCommon.Engine.Tilemap.TilePropertyTemplate();
            }

            if (t.tiles != null) {
                foreach (string id in t.tiles.Keys) {
                    if (t.tiles[id].animation != null) {
                        // Keys in tiles are zero-based local IDs, and animations are stored under
                        // the key + 1. Layer compares against animatedTileIDs using the cell value
                        // after flags are stripped.
                        int animID = int.Parse(id) + 1;
                        animatedTileIDs.Add(animID);

                        Animation animation = new Animation(texture) { spacing = t.spacing };

                        int sx = ((animID - 1) % (widthInTiles) ) * (tileWidth + spacing);
                        int sy = ((animID - 1) / (widthInTiles ) ) * (tileHeight + spacing);

                        int[] frames = new int[t.tiles[id].animation.Count()];

                        for (int i = 0; i < t.tiles[id].animation.Count(); i++) {
                            // Frame numbers are offsets from the first frame's tile ID. Each
                            // duration is divided by 16.66 and truncated, so a duration of 100
                            // becomes 6.
                            frames[i] = t.tiles[id].animation[i].tileid - t.tiles[id].animation[0].tileid;
                        }

                        Point[] points = new Point[t.tiles[id].animation.Length];
                        for (int i = 0; i < points.Length; i++) {
                            points[i] = new Point(frames[i], (int)(t.tiles[id].animation[i].duration / 16.66f));
                        }

                        animation.AddAnimationC("anim1", tileWidth, tileHeight, points, Animation.LoopType.InfiniteLoop, sx, sy, 0, 0, null);

                        animation.SetAnimation("anim1", false);

                        animatedTiles.Add(animID, animation);
                    }
                }
            }

            this.pixelCollisionData = collisionData;
            
        }

        /// <summary>
        /// Has no range check. x and y are absolute pixel coordinates in the tileset image.
        /// </summary>
        public bool PixelTestCollision(int x, int y) {
            return pixelCollisionData[x + y * imageWidth];
        }

        /// <summary>
        /// Null cells and invisible tiles, such as ignored or empty ones, are skipped before the
        /// tile's own DrawTile runs.
        /// </summary>
        public void DrawTile(SpriteBatch spriteBatch, Tile t) {

            if (t == null)
                return;

            if (t.visible) {
                t.DrawTile(spriteBatch, texture);
            }
        }

        /// <summary>
        /// Also clears the tiles and tileproperties maps on the shared template object, not just
        /// this tileset's own fields.
        /// </summary>
        public void Dispose() {
            properties = null;
            template.tiles = null;
            template.tileproperties = null;
            animatedTileIDs = null;
            animatedTiles = null;
            pixelCollisionData = null;
        }
    }


}
