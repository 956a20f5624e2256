/*
 * Turns a tile layer from map data into a grid of Tile objects and draws it. The constructor calls
 * TilemapDecompresser.ReadArray to turn the layer's base64, zlib-compressed data into one unsigned
 * integer per cell. It strips the flip flags from each value and picks a Tile subclass from the
 * layer and tileset properties. If the layer is marked to disappear on contact, it then links
 * neighbouring DisappearingTiles to each other. DrawLayer later walks a rectangle of cells and
 * hands each one to Tileset.DrawTile.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using ZlibStream = System.IO.Compression.ZLibStream;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DumaCommon.Engine.Tilemap;

namespace MelneTia.Engine.Tilemap {
    class Layer {
        /// <summary>
        /// Indexed [x, y], meaning column then row. Cells whose raw value is 0 stay null, and
        /// Tileset.DrawTile and the collision matrix both skip null cells.
        /// </summary>
        public Tile[,] tiles;
        /// <summary>
        /// Holds every DisappearingTile in this layer. Tilemap.Initialize uses a non-empty list to
        /// pick the layer index it gives to Sandbox.
        /// </summary>
        public List<DisappearingTile> disappearingTiles = new List<DisappearingTile>();

        public int width;
        public int height;

        private string name;
        private float opacity;

        /// <summary>
        /// The top three bits of each raw cell value carry the horizontal, vertical and diagonal
        /// flip flags. The rest of the value is the tile ID.
        /// </summary>
        const uint flipHorizontalFlag = 0x80000000u;
        const uint flipVerticalFlag = 0x40000000u;
        const uint flipDiagonalFlag = 0x20000000u;

        public Layer(LayerTemplate l, int tileDimension, Tileset tileSet, bool fakeLayerIsMirage = false) {
            width = l.width;
            height = l.height;
            opacity = l.opacity;
            name = l.name;
            Trace.WriteLine("layer ctor");
            // Returns width * height values in row-major order, so cell (x, y) is at y * width +
            // x.
            uint[] rawArray = TilemapDecompresser.ReadArray(l.data, l.width, l.height);

            // All three checks are needed: a layer with no properties, or without this key, is an
            // ordinary layer and indexing the dictionary would throw.
            bool hasDisappearingTiles = l.properties != null && l.properties.ContainsKey("DisappearOnContact") && l.properties["DisappearOnContact"] == "true";

            tiles = new Tile[width, height];
            for (int i = 0; i < width; i++) {
                for (int j = 0; j < height; j++) {
                    uint num = rawArray[j * width + i];

                    if (num == 0)
                        continue;
                    // The flags are tested and subtracted from the highest bit down, so each test
                    // only sees the bits below the ones already removed. For example, 0xC0000005
                    // loses 0x80000000 and then 0x40000000, leaving ID 5 flipped both ways.
                    bool flipHorizontal = num > flipHorizontalFlag;
                    if (flipHorizontal)
                        num -= flipHorizontalFlag;

                    bool flipVertical = num > flipVerticalFlag;
                    if (flipVertical)
                        num -= flipVerticalFlag;

                    bool flipDiagonal = num >  flipDiagonalFlag;
                    if (flipDiagonal)
                        num -= flipDiagonalFlag;

                    // The order of the branches decides the type. In a disappearing layer every
                    // tile not marked ignore becomes a DisappearingTile, even if it is animated or
                    // sloped. num - 1 is used as the index into the tileset properties.
                    if (hasDisappearingTiles && rawArray[j * width + i] > 0 && tileSet.properties[(int)num - 1].ignore != "true") {
                        DisappearingTile t = new DisappearingTile(i, j, num, tileDimension, tileSet, fakeLayerIsMirage);
                        tiles[i,j] = t;
                        disappearingTiles.Add(t);
                    }
                    else if (tileSet.animatedTileIDs.Contains((int)num)) {
                        tiles[i, j] = new AnimatedTile(i, j, num, tileDimension, tileSet);
                    }
                    else if (num > 0 && tileSet.properties[(int)num - 1].solid == "slope") {
                        tiles[i, j] = new SlopedTile(i, j, num, tileDimension, tileSet);
                    }
                    else {
                        tiles[i, j] = new Tile(i, j, num, tileDimension, tileSet);
                    }

                    Tile up = tiles[i, j];
                    if (flipHorizontal) {
                        up.flipped |= SpriteEffects.FlipHorizontally;
                    }
                    if (flipVertical) {
                        up.flipped |= SpriteEffects.FlipVertically;
                    }
                    // A diagonal flag turns into a 90° rotation, and the flips are reassigned to
                    // make up for it. For example, diagonal alone becomes FlipVertically, and
                    // diagonal plus both flips becomes FlipHorizontally only. The assignment
                    // replaces the flips set just above.
                    if (flipDiagonal) {
                        up.angle = MathHelper.ToRadians(90);
                        if (flipVertical && flipHorizontal) {
                            up.flipped = SpriteEffects.FlipHorizontally;
                        }
                        else if (flipVertical) {
                            up.flipped = SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically;
                        }
                        else if (flipHorizontal) {
                            up.flipped = SpriteEffects.None;
                        }
                        else {
                            up.flipped = SpriteEffects.FlipVertically;
                        }
                    }

                }
            }

            // Linking needs the whole grid filled first, because each tile looks at neighbours on
            // all four sides.
            if (hasDisappearingTiles) {
                InitializeFakeTiles();
            }
        }

        /// <summary>
        /// relevantTiles is measured in tiles. Its right and bottom edges are clamped to the layer
        /// size and its left and top edges are not. Rows are the outer loop, so drawing goes row by
        /// row.
        /// </summary>
        public void DrawLayer(SpriteBatch spriteBatch, Tileset t, Rectangle relevantTiles) {

            int heightLimit = Math.Min(relevantTiles.Y + relevantTiles.Height, height);
            int widthLimit = Math.Min(relevantTiles.X + relevantTiles.Width, width);
            for (int i = relevantTiles.Y; i < heightLimit; i++) {
                for (int j = relevantTiles.X; j < widthLimit; j++) {
                    t.DrawTile(spriteBatch, tiles[j, i]);
                }
            }

        }

        /// <summary>
        /// Gives each DisappearingTile a reference to any DisappearingTile directly left, right,
        /// below or above it. The edge checks keep the lookups inside the array. These links are
        /// what MarkAdjacentTiles walks.
        /// </summary>
        public void InitializeFakeTiles() {
            for (int i = 0; i < width; i++) {
                for (int j = 0; j < height; j++) {
                    if (tiles[i, j] is DisappearingTile) {
                        DisappearingTile t = (DisappearingTile)tiles[i, j];
                        if (i < width - 1) {
                            if (tiles[i + 1, j] is DisappearingTile) {
                                t.rightTile = tiles[i + 1, j] as DisappearingTile;
                            }
                        }
                        if (i > 0) {
                            if (tiles[i - 1, j] is DisappearingTile) {
                                t.leftTile = tiles[i - 1, j] as DisappearingTile;
                            }
                        }

                        if (j < height - 1) {
                            if (tiles[i, j + 1] is DisappearingTile) {
                                t.downTile = tiles[i, j + 1] as DisappearingTile;
                            }
                        }
                        if (j > 0) {
                            if (tiles[i, j - 1] is DisappearingTile) {
                                t.upTile = tiles[i, j - 1] as DisappearingTile;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drops the references to the tiles so they can be collected. The layer cannot be drawn
        /// after this call.
        /// </summary>
        public void Dispose() {
            tiles = null;
            disappearingTiles = null;
        }
    }

    class TilemapDecompresser {
        /// <summary>
        /// Reads exactly width * height values. Data that inflates to fewer bytes makes ReadUInt32
        /// throw EndOfStreamException.
        /// </summary>
        public static uint[] ReadArray(string data, int width, int height) {
            uint[] arr = new uint[width * height];

            // Backslashes are removed before decoding, since they are not valid base64 characters.
            data = data.Replace("\\", "");

            byte[] d = Convert.FromBase64String(data);
            byte[] unzipped = Unzip(d);

            // BinaryReader reads little-endian, so every four bytes form one cell value.
            BinaryReader reader = new BinaryReader(new MemoryStream(unzipped));

            for (int i = 0; i < arr.Length; i++) {
                arr[i] = reader.ReadUInt32();
            }

            return arr;
        }

        /// <summary>
        /// Copies in 4096-byte chunks until Read returns 0, which marks the end of the source
        /// stream.
        /// </summary>
        public static void CopyTo(Stream src, Stream dest) {
            byte[] bytes = new byte[4096];

            int cnt;

            while ((cnt = src.Read(bytes, 0, bytes.Length)) != 0) {
                dest.Write(bytes, 0, cnt);
            }
        }

        /// <summary>
        /// The input must be a zlib stream (header plus deflate data), not raw deflate or gzip.
        /// Everything is inflated into memory.
        /// </summary>
        public static byte[] Unzip(byte[] bytes) {
            using (var msi = new MemoryStream(bytes))
            using (var mso = new MemoryStream()) {
                using (var gs = new ZlibStream(msi, CompressionMode.Decompress)) {
                    CopyTo(gs, mso);
                }

                return mso.ToArray();
            }
        }
    }
}
