/*
 * Loads one level and holds everything needed to draw it and collide with it. Initialize reads the
 * map JSON and the tileset's pixel collision data, and builds the single Tileset. It sets
 * lighting, firefly and mirage flags on Sandbox, and then handles each layer by type: tile layers
 * become Layers, object layers become game objects, and image layers become parallax backgrounds
 * or foregrounds. After all layers exist it builds collisionMatrix, one merged CollisionData per
 * cell. The static usesCustomLights and tileAlpha are read by every Tile, so they must be set
 * before layers are built or drawn.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using MelneTia.Core;
using MelneTia.Engine;
using MelneTia.Scenes;
using MelneTia.src.Engine;
using DumaCommon.Engine.Tilemap;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Engine.Tilemap {
    class Tilemap {
        /// <summary>
        /// The merged collision result for one cell across all tile layers. tileRef points to the
        /// tile that decided it.
        /// </summary>
        public struct CollisionData
        {
            public bool solid;
            public bool semiSolid;
            public bool isSlope;
            public Tile tileRef;
            public Rectangle bounds;
        }

        /// <summary>
        /// Set at the start of Initialize and read by Tile constructors to decide shadow casting.
        /// </summary>
        public static bool usesCustomLights;

        public Tileset tileSet;
        public List<Layer> layerList = new List<Layer>();
        public List<ParallaxTexture> backgrounds = new List<ParallaxTexture>();
        public List<ParallaxTexture> foregrounds = new List<ParallaxTexture>();
        public CollisionData[,] collisionMatrix;
        /// <summary>
        /// Scales the opacity of every tile draw. Initialize resets it to 1 for each level.
        /// </summary>
        public static float tileAlpha = 1f;
        private List<Thread> _loadThreads = new List<Thread>();

        public int width;
        public int height;
        public int tileDimension;

        /// <summary>
        /// Files are found under Levels/&lt;world&gt;/, with the map named map&lt;act&gt;. Later
        /// steps depend on earlier ones: the lighting flag, tileset and mirage flag are set before
        /// layers are parsed, and shadow hulls and the collision matrix are built after them.
        /// </summary>
        public void Initialize(int act, int world) {
            Stopwatch tempWatch = new Stopwatch();
            tempWatch.Start();
            Trace.WriteLine("start load map file");
            string path = "Levels/"+ world +"/";

            // read map file
            MapTemplate level = JsonReaderDuma.ReadMap(path + "map" + act);

            // Must come before the Tileset and any Layer is built, because Tile constructors read
            // this flag.
            usesCustomLights = level.properties.ContainsKey("usesCustomLighting") && level.properties["usesCustomLighting"] == "true";

            width = level.width;
            height = level.height;
            tileDimension = level.tileheight;
            // Only one tileset is handled, and everything below uses tilesets[0].
            if (level.tilesets.Count() > 1) {
                throw new Exception("Multiple Tilesets in a map isn't supported");
            }

            Trace.WriteLine("start load colision data");
            // The collision data is a separate asset named after the tileset image plus
            // _collision, one flag per tileset pixel.
            DumaCommon.CollisionData data = Loader.Load<DumaCommon.CollisionData>(path + Path.GetFileNameWithoutExtension(level.tilesets[0].image) + "_collision", Loader.ContentGroup.LEVEL);
            bool[] collisionData = data.collisionData;

            bool fakeLayerIsMirage = false;
            Sandbox.Self.hasFirefly = level.properties.ContainsKey("hasFirefly") && level.properties["hasFirefly"] == "true";
            // The same value goes to Sandbox and to each Layer, where it gives disappearing tiles
            // full-cell boxes.
            Sandbox.Self.hasMirage = fakeLayerIsMirage = level.properties.ContainsKey("hasMirage") && level.properties["hasMirage"] == "true";

            tileSet = new Tileset(level.tilesets[0], path, collisionData);

            Trace.WriteLine("created tileset");

            if (level.properties.ContainsKey("usesCustomLighting") && level.properties["usesCustomLighting"] == "true") {
                Trace.WriteLine("init penumbra");
                Sandbox.Self.InitializeLight(level);
                Sandbox.Self.EnableLighting = true;
            }

            // Layers are handled in file order, so layerList and the background and foreground
            // lists keep the map's order. Types not listed here are ignored.
            foreach (var l in level.layers) {
                Trace.WriteLine("load layer: " + l.type + " " + l.name);
                if (l.type == "tilelayer") {
                    ParseTileLayer(l, fakeLayerIsMirage);
                }

                if (l.type == "objectgroup") {
                    ParseObjects(l);
                }

                if (l.type == "imagelayer") {
                    ParseImages(l, path);
                }
            }
            // fakeLayerIndex becomes the first layer that has any disappearing tiles.
            if (layerList.Any(x => x.disappearingTiles.Count > 0)) {
                Sandbox.Self.fakeLayerIndex = layerList.FindIndex(x => x.disappearingTiles.Count > 0);
            }
            // Runs after all layers so every tile's castShadow and polyShadow is already set.
            if (Sandbox.Self.EnableLighting) {
                Sandbox.Self.InitializeShadowHulls();
            }

            if (level.properties.ContainsKey("ambience")) {
                Sandbox.Self.InitializeAmbience(level.properties["ambience"]);
            }

            if (level.properties.ContainsKey("usesShader")) {
                Sandbox.Self.InitializeShaders(level.properties["usesShader"]);
            }
            
            tileAlpha = 1f;
            // Must run after every tile layer has been parsed, because it reads all of them.
            InitializeCollisionMatrix();
            Console.WriteLine($"Tilemap initilalized in {tempWatch.ElapsedMilliseconds}ms");
        }

        private void ParseTileLayer(LayerTemplate layerTemplate, bool fakeLayerIsMirage) {
            Stopwatch tempWatch = new Stopwatch();
            tempWatch.Start();
            layerList.Add(new Layer(layerTemplate, tileDimension, tileSet, fakeLayerIsMirage));
            Console.WriteLine($"layer {layerTemplate.name} initilalized in {tempWatch.ElapsedMilliseconds}ms");
            tempWatch.Stop();
        }

        /// <summary>
        /// For each cell, checks every layer in order. A solid tile replaces any semisolid result,
        /// and a semisolid only counts while nothing solid has been seen. Among the tiles that
        /// count, the one with the largest bounds area wins, and ties go to the later layer.
        /// </summary>
        private void InitializeCollisionMatrix() {
            collisionMatrix = new CollisionData[width, height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    CollisionData data = new CollisionData();
                    foreach (var layer in layerList)
                    {
                        Tile t = layer.tiles[x, y];
                        if (t != null) {
                            // The area is compared with bounds that an earlier semisolid tile may
                            // have set, so a smaller solid tile keeps the larger box.
                            if (t.solid) {
                                data.solid = true;
                                data.semiSolid = false;
                                data.isSlope = false;
                                data.tileRef = t;
                                if (t.bounds.Area() >= data.bounds.Area())
                                {
                                    data.bounds = t.bounds;
                                }
                            }
                            if (t.semiSolid && !data.solid)
                            {
                                data.tileRef = t;
                                data.isSlope = false;
                                data.semiSolid = true;
                                if (t.bounds.Area() >= data.bounds.Area())
                                {
                                    data.bounds = t.bounds;
                                }
                            }

                            // A SlopedTile ends the search, so later layers at this cell are not
                            // checked.
                            if (t is SlopedTile)
                            {
                                data.solid = true;
                                data.semiSolid = false;
                                data.isSlope = true;
                                data.tileRef = t;
                                break;
                            }
                        }
                    }
                    collisionMatrix[x, y] = data;
                }
            }
        }

        /// <summary>
        /// Steps each shared animation once, so every AnimatedTile with the same ID shows the same
        /// frame.
        /// </summary>
        public void Update() {
            foreach (var kvp in this.tileSet.animatedTiles) {
                kvp.Value.Update();
            }
        }

        public void DrawBackgrounds(SpriteBatch spriteBatch, Vector2 cameraOffset) {
            foreach (var bg in this.backgrounds) {
                bg.Draw(spriteBatch, cameraOffset);
            }
        }

        public void DrawForeground(SpriteBatch spriteBatch, Vector2 cameraOffset) {
            foreach (ParallaxTexture foreground in foregrounds) {
                foreground.Draw(spriteBatch, cameraOffset);
            }
        }

        /// <summary>
        /// An out-of-range index draws nothing rather than throwing.
        /// </summary>
        public void DrawLayer(SpriteBatch spriteBatch, int i, Rectangle relevantTiles) {
            if (layerList.Count > i) {
                layerList[i].DrawLayer(spriteBatch, tileSet, relevantTiles);
            }
        }

        /// <summary>
        /// Creates one object per map object through reflection. TypeCache turns the type name into
        /// a Type and supplies constructor parameters. Each argument is filled by its type name
        /// and, for most types, its parameter name. Types it cannot resolve are skipped.
        /// </summary>
        private void ParseObjects(LayerTemplate objLayer) {
            Stopwatch tempWatch = new Stopwatch();
            tempWatch.Start();
            foreach (ObjectTemplate objTemplate in objLayer.objects) {
                objTemplate.InitKeys();
                
                Type t = TypeCache.Instance.GetType(objTemplate.type);

                if (t == null) {
                    Trace.WriteLine("Invalid Object type {0}", objTemplate.type);
                    continue;
                }

                ParameterInfo[] p = TypeCache.Instance.GetParemeterInfo(t);

                object[] parameters = new object[p.Count()];

                bool usesCustomPosition = false;
                // Parameter types not matched by a case leave a null argument. String parameters
                // fall back to "" when the property is missing.
                for (int i = 0; i < p.Count(); i++) {
                    switch (p[i].ParameterType.Name) {
                        case "Boolean":
                            parameters[i] = objTemplate.GetBool(p[i].Name);
                            break;

                        case "Single":
                            parameters[i] = objTemplate.GetFloat(p[i].Name);
                            break;

                        case "String":
                            parameters[i] = objTemplate.properties.ContainsKey(p[i].Name) ? objTemplate.properties[p[i].Name] : "";
                            break;

                        case "Int32":
                            parameters[i] = objTemplate.GetInt(p[i].Name);
                            break;

                        // A Rectangle parameter gets the object's area in the map, with each
                        // coordinate truncated to an int.
                        case "Rectangle":
                            parameters[i] = new Rectangle((int)objTemplate.x, (int)objTemplate.y, (int)objTemplate.width, (int)objTemplate.height);
                            break;

                        // A Vector2 parameter means the constructor gets the position itself, so
                        // Position is not set afterwards.
                        case "Vector2":
                            parameters[i] = new Vector2(objTemplate.x, objTemplate.y);
                            usesCustomPosition = true;
                            break;

                        case "Double":
                            parameters[i] = objTemplate.rotation;
                            break;

                        case "ObjectTemplate":
                            parameters[i] = objTemplate;
                            break;
                    }


                }

                // The created type has to derive from Object2D, or this cast throws.
                Object2D obj = (Object2D)Activator.CreateInstance(t, parameters);

                if (obj != null) {
                    if (!usesCustomPosition) {
                        obj.Position = new Vector2(objTemplate.x, objTemplate.y);
                    }
                    obj.name = objTemplate.name ?? "";


                    Sandbox.Self.AddObject(obj);
                }
            }
            Console.WriteLine($"layer {objLayer.name} initilalized in {tempWatch.ElapsedMilliseconds}ms");
            tempWatch.Stop();
        }

        /// <summary>
        /// Turns an image layer into a ParallaxTexture and sends it to foregrounds or backgrounds.
        /// </summary>
        private void ParseImages(LayerTemplate imgLayer, string path) {

            // The vertical scroll speed falls back to scrollSpeed when scrollSpeedY is not given.
            float scrollSpeedY = imgLayer.properties.ContainsKey("scrollSpeedY") ? imgLayer.properties.GetAsFloat("scrollSpeedY") : imgLayer.properties.GetAsFloat("scrollSpeed");
            ParallaxTexture tex = new ParallaxTexture(
                path + Path.GetFileNameWithoutExtension(imgLayer.image),
                imgLayer.properties.GetAsFloat("scrollSpeed"),
                scrollSpeedY,
                new Vector2(imgLayer.x + imgLayer.offsetx, imgLayer.y + imgLayer.offsety));

            if (imgLayer.properties.ContainsKey("fixOnTop") && imgLayer.properties["fixOnTop"] == "true") {
                tex.fixOnTop = true;
            }
            if (imgLayer.properties.ContainsKey("lockY") && imgLayer.properties["lockY"] == "true") {
                tex.LockY = true;
            }
            if (imgLayer.properties.ContainsKey("loopY") && imgLayer.properties["loopY"] == "true") {
                tex.LoopY = true;
            }
            if (imgLayer.properties.ContainsKey("foreground") && imgLayer.properties["foreground"] == "true") {
                foregrounds.Add(tex);
            }
            else {
                backgrounds.Add(tex);
            }
        }

        /// <summary>
        /// Disposes the tileset and every layer before dropping the references. The map cannot be
        /// used after this call.
        /// </summary>
        public void Dispose() {
            collisionMatrix = null;
            tileSet.Dispose();
            tileSet = null;
            foreach (Layer l in layerList) {
                l.Dispose();
            }
            layerList = null;
            backgrounds = null;
            foregrounds = null;
        }
    }
}
