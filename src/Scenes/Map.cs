/*
 * Runs the world-map scene, where the hero walks between stage nodes along Bezier paths, new
 * worlds are revealed with a camera sweep, and a screen-space HUD shows items, gold and music
 * notes. Start builds every node, path, dot, cloud and lava tile from fixed coordinates and then
 * syncs the map's unlock progress with the save. Each frame, Update moves the hero along a path,
 * advances any unlock animation and, depending on mapState, reads input or forwards to the stage
 * summary. Path movement is shared state: heroPos, transitionLeft/transitionRight and
 * transitionCounter together fix which curve the hero is on and how far along it. Draw renders the
 * world through the camera into the HUD render target and then overlays the HUD without a
 * transform.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Core;
using MelneTia.Core.SceneManagement;
using MelneTia.Engine;
using MelneTia.Engine.Core;
using MelneTia.Objects;
using MelneTia.Objects.GameObjects;
using MelneTia.HUD;
using BmFont;
using FMOD;

namespace MelneTia.Scenes
{
    public class Map : SceneBase
    {
        /// <summary>
        /// Hero position before this frame's update; verifyHeroDirection compares it with the new
        /// position to choose the walking animation.
        /// </summary>
        private Vector2 lastHeroPosition;
        private Texture2D hud;
        private Texture2D mapBase;
        private Texture2D mapBase2;
        private Camera2D camera;
        private Texture2D sombra1;
        private Texture2D sombra2;
        /// <summary>
        /// Map nodes indexed by map position 0..8; node i and node i+1 are joined by
        /// transitionList[i].
        /// </summary>
        private List<MelneTia.Objects.MapFaseTrophy> fases;
        /// <summary>
        /// Curves between consecutive nodes: curve i runs from node i (t = 0) to node i+1 (t = 1),
        /// so there is one curve fewer than there are nodes.
        /// </summary>
        private List<DragableBezier> transitionList;
        private List<Object2D> cloudList;
        private List<AnimatedObject> lavaList;
        /// <summary>
        /// Dot markers along each curve, one inner list per curve index; a list is filled in Start
        /// or one dot at a time by the unlock animation.
        /// </summary>
        private List<List<MapFaseTrophy>> bolinhas;
        private FaseSumario sumario;
        private Textbox textBox;
        private Texture2D fireball;
        private Texture2D potionInvs;
        private Texture2D shieldUpgrade;
        private Texture2D dashUpgrade;
        private Texture2D doubleJump;
        private Texture2D gancho;
        private Texture2D bumerang;
        private Texture2D hudHeroi;
        private AnimatedObject heroi;
        private bool transitionLeft;
        private bool transitionRight;
        /// <summary>
        /// Map node the hero belongs to. While moving right the hero is on curve heroPos; while
        /// moving left it is on curve heroPos - 1, so the index only changes on arrival or when the
        /// direction reverses.
        /// </summary>
        private int heroPos;
        /// <summary>
        /// True while the camera sweeps along a newly unlocked path; it blocks input and stops the
        /// camera from following the hero.
        /// </summary>
        private bool animatingNewWorld;
        /// <summary>
        /// Progress of the unlock sweep, increased by 0.015 per frame after the start delay and run
        /// up to just above 4.
        /// </summary>
        private float newWorldAnimationCounter;
        /// <summary>
        /// Target node of the unlock sweep; the sweep follows curve animationToWorld - 1.
        /// </summary>
        private int animationToWorld;
        /// <summary>
        /// Frames left before the unlock sweep starts moving.
        /// </summary>
        private float counterBegingNewWorldAnimation;
        /// <summary>
        /// Phase of the sine hover used while the hero rests on the last node.
        /// </summary>
        private float verticalOscilation;
        public MapState mapState;
        private FontRenderer font;
        private string moneyString;
        private string musicNotesString;
        private AlienShip ship;
        private int counterToSpace;
        private Texture2D space;
        private float heroiVar;
        /// <summary>
        /// Fading afterimages left behind while the hero uses the "super" animation.
        /// </summary>
        private List<Object2D> heroiP;
        private Animation cursor;
        private Object2D corpo;
        /// <summary>
        /// Read by Update once the fade-out completes: "menu" loads the menu scene, "stage" loads
        /// StageLoading with nextWorld and nextStage.
        /// </summary>
        public string nextScene;
        public int nextStage;
        public int nextWorld;
        private bool oscilateVertically;
        /// <summary>
        /// Looping footstep channel; it is kept paused except while the hero travels along a curve.
        /// </summary>
        private Channel walkSound;
        /// <summary>
        /// Position along the current curve, kept in 0..1; it starts at 0 for a move right and at 1
        /// for a move left.
        /// </summary>
        private float transitionCounter = 1f;
        /// <summary>
        /// Rows are indexed by node (plus one while moving right); columns are up, down, left,
        /// right. +1 means that key moves toward the next node and -1 toward the previous one. For
        /// example, at node 2 the row {1, -1, -1, 1} sends up and right forward and down and left
        /// back.
        /// </summary>
        private int[,] dirArray = new int[,]
        {
            { -1, 1, -1, 1 },
            { -1, 1, -1, 1 },
            { 1, -1, -1, 1 },
            { 1, -1, -1, 1 },
            { 1, -1, 1, -1 },
            { 1, -1, 1, -1 },
            { 1, -1, 1, -1 },
            { 1, -1, -1, 1 },
            { 1, -1, -1, 1 }
        };
        /// <summary>
        /// True while the hero is moving along a curve in either direction.
        /// </summary>
        private bool transition
        {
            get { return transitionLeft || transitionRight; }
        }
        /// <summary>
        /// Builds the whole map from fixed coordinates, syncs the save's unlock counters (possibly
        /// starting an unlock animation), saves, and may queue a DLC hint textbox. Most content
        /// must be loaded before the unlock step, because unlockWorld indexes fases and the unlock
        /// animation indexes transitionList and bolinhas.
        /// </summary>
        public override void Start(params int[] parameters)
        {
            // The cursor sheet holds six frames in a row; "idle" holds frame 0 for five ticks
            // before playing frames 1-5.
            this.cursor = new Animation(Loader.LoadTexture("Mapa/cursor", Loader.ContentGroup.LEVEL));
            this.cursor.AddAnimationC("idle", cursor.spriteSheet.Width / 6, cursor.spriteSheet.Height, new int[] { 0, 0, 0, 0, 0, 1, 2, 3, 4, 5 }, 6, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, (Action)null);
            this.cursor.AddAnimationC("enfiando", cursor.spriteSheet.Width / 6, cursor.spriteSheet.Height, new int[] { 0 }, 6, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, (Action)null);
            this.cursor.SetAnimation("idle", false);
            // Width / 12 is half of one frame (Width / 6), so the cursor is anchored at its bottom
            // centre above the node.
            this.cursor.origin.X = (float)(cursor.spriteSheet.Width / 12);
            this.cursor.origin.Y = (float)cursor.spriteSheet.Height;
            Skin currentSkin = SkinManager.GetCurrentSkin();
            this.corpo = new Object2D(currentSkin.BodyTexture);
            this.corpo.Position = new Vector2(67f, 186f);
            this.mapState = Map.MapState.OnMap;
            this.hud = Loader.LoadTexture("Mapa/hud", Loader.ContentGroup.LEVEL);
            this.mapBase = Loader.LoadTexture("Mapa/base2", Loader.ContentGroup.LEVEL);
            this.mapBase2 = Loader.LoadTexture("Mapa/base", Loader.ContentGroup.LEVEL);
            this.font = new FontRenderer(FontLoader.Load(new StreamReader("Content/Fonts/OldWizard_16.fnt", true).BaseStream), Loader.LoadTexture("Fonts/OldWizard_16_0", Loader.ContentGroup.LEVEL));
            this.font.extraSpacing = 2;
            this.camera = new Camera2D();
            // The camera bounds match where the two map halves are drawn in Draw: the upper image
            // at y = -658 and the lower one at y = 614.
            this.camera.minBounds = new Vector2(30f, -661f);
            Camera2D mapCamera = this.camera;
            Vector2 mapSize = new Vector2((float)this.mapBase2.Width, (float)this.mapBase2.Height);
            Vector2 boundsOffset = new Vector2(30f, 611f);
            Vector2 maxBounds = mapSize + boundsOffset;
            mapCamera.maxBounds = maxBounds;
            this.sombra1 = Loader.LoadTexture("Mapa/sombra1", Loader.ContentGroup.LEVEL);
            this.sombra2 = Loader.LoadTexture("Mapa/sombra2", Loader.ContentGroup.LEVEL);
            this.space = Loader.LoadTexture("space", Loader.ContentGroup.LEVEL);
            // Consumables held in the two item slots are initialised before their textures are
            // drawn in the HUD.
            if (Save.CurrentSave.saveInfo.itemSlot1 != null)
                Save.CurrentSave.saveInfo.itemSlot1.Init();
            if (Save.CurrentSave.saveInfo.itemSlot2 != null)
                Save.CurrentSave.saveInfo.itemSlot2.Init();
            this.ship = new AlienShip();
            this.ship.animation.origin = new Vector2(416f, 0.0f);
            Vector2 mapOffset = new Vector2(30f, 0.0f);
            // Nodes 0-7 are shifted right by 30 px, the map's left margin.
            this.fases = new List<MelneTia.Objects.MapFaseTrophy>();
            this.fases.Add(new MelneTia.Objects.MapFaseTrophy(Loader.LoadTexture("Mapa/fase1", Loader.ContentGroup.LEVEL), new Vector2(221f, 1327f) + mapOffset, 128, 136, new Vector2(-5f, 30f), 50));
            this.fases.Add(new MelneTia.Objects.MapFaseTrophy(Loader.LoadTexture("Mapa/fasevila", Loader.ContentGroup.LEVEL), new Vector2(325f, 1445f) + mapOffset, 112, 106, new Vector2(-6f, 28f), 61));
            this.fases.Add(new MelneTia.Objects.MapFaseTrophy(Loader.LoadTexture("Mapa/fase2", Loader.ContentGroup.LEVEL), new Vector2(493f, 1383f) + mapOffset, 143, 228, new Vector2(-1f, 37f), 39));
            this.fases.Add(new MelneTia.Objects.MapFaseTrophy(Loader.LoadTexture("Mapa/fase3", Loader.ContentGroup.LEVEL), new Vector2(776f, 1313f) + mapOffset, 153, 257, new Vector2(0.0f, 85f), 42));
            this.fases.Add(new MelneTia.Objects.MapFaseTrophy(Loader.LoadTexture("Mapa/fase4", Loader.ContentGroup.LEVEL), new Vector2(777f, 1090f) + mapOffset, 144, 167, new Vector2(0.0f, 20f), 61));
            this.fases.Add(new MelneTia.Objects.MapFaseTrophy(Loader.LoadTexture("Mapa/fase5", Loader.ContentGroup.LEVEL), new Vector2(686f, 812f) + mapOffset, 112, 147, new Vector2(0.0f, 45f), 67));
            this.fases.Add(new MelneTia.Objects.MapFaseTrophy(Loader.LoadTexture("Mapa/fase6", Loader.ContentGroup.LEVEL), new Vector2(500f, 616f) + mapOffset, 112, 147, new Vector2(0.0f, 40f), 53));
            this.fases.Add(new MelneTia.Objects.MapFaseTrophy(Loader.LoadTexture("Mapa/fase7", Loader.ContentGroup.LEVEL), new Vector2(514f, 270f) + mapOffset, 176, 236, new Vector2(0.0f, 98f), 43));
            // The last node is given without the margin offset and marked invisivu, matching the
            // end point of the last curve exactly.
            this.fases.Add(new MelneTia.Objects.MapFaseTrophy(Loader.LoadTexture("Mapa/fase7", Loader.ContentGroup.LEVEL), new Vector2(606f, -368f), 176, 236, new Vector2(0.0f, 98f), 43)
            {
                invisivu = true
            });
            this.fireball = Loader.LoadTexture("Pause/Icons/boladefogo", Loader.ContentGroup.LEVEL);
            this.potionInvs = Loader.LoadTexture("Pause/Icons/invencibilidade", Loader.ContentGroup.LEVEL);
            this.shieldUpgrade = Loader.LoadTexture("Pause/Icons/pergaminho1", Loader.ContentGroup.LEVEL);
            this.dashUpgrade = Loader.LoadTexture("Pause/Icons/pergaminho2", Loader.ContentGroup.LEVEL);
            this.doubleJump = Loader.LoadTexture("Pause/Icons/pergaminho3", Loader.ContentGroup.LEVEL);
            this.gancho = Loader.LoadTexture("Pause/Icons/gancho", Loader.ContentGroup.LEVEL);
            this.bumerang = Loader.LoadTexture("Pause/Icons/bestarangue", Loader.ContentGroup.LEVEL);
            // Each curve's first control point lies at or near the previous node and its last
            // point lies at or near the next one; only the end points are passed through for
            // certain.
            this.transitionList = new List<DragableBezier>();
            this.transitionList.Add(new DragableBezier(new List<Vector2>((IEnumerable<Vector2>)new Vector2[6]
            {
                new Vector2(213f, 1312f) + mapOffset,
                new Vector2(197f, 1357f) + mapOffset,
                new Vector2(323f, 1265f) + mapOffset,
                new Vector2(544f, 1411f) + mapOffset,
                new Vector2(291f, 1367f) + mapOffset,
                new Vector2(320f, 1428f) + mapOffset
            }), 0.007f, 7));
            this.transitionList.Add(new DragableBezier(new List<Vector2>((IEnumerable<Vector2>)new Vector2[5]
            {
                new Vector2(320f, 1428f) + mapOffset,
                new Vector2(361f, 1474f) + mapOffset,
                new Vector2(413f, 1419f) + mapOffset,
                new Vector2(466f, 1435f) + mapOffset,
                new Vector2(491f, 1384f) + mapOffset
            }), 0.012f, 3));
            this.transitionList.Add(new DragableBezier(new List<Vector2>((IEnumerable<Vector2>)new Vector2[5]
            {
                new Vector2(491f, 1384f) + mapOffset,
                new Vector2(542f, 1288f) + mapOffset,
                new Vector2(610f, 1392f) + mapOffset,
                new Vector2(715f, 1376f) + mapOffset,
                new Vector2(771f, 1309f) + mapOffset
            }), 0.008f, 6));
            this.transitionList.Add(new DragableBezier(new List<Vector2>((IEnumerable<Vector2>)new Vector2[5]
            {
                new Vector2(771f, 1309f) + mapOffset,
                new Vector2(839f, 1238f) + mapOffset,
                new Vector2(810f, 1203f) + mapOffset,
                new Vector2(860f, 1131f) + mapOffset,
                new Vector2(775f, 1093f) + mapOffset
            }), 0.0095f, 4));
            this.transitionList.Add(new DragableBezier(new List<Vector2>((IEnumerable<Vector2>)new Vector2[5]
            {
                new Vector2(775f, 1093f) + mapOffset,
                new Vector2(666f, 1042f) + mapOffset,
                new Vector2(628f, 934f) + mapOffset,
                new Vector2(745f, 906f) + mapOffset,
                new Vector2(689f, 813f) + mapOffset
            }), 0.0065f, 6));
            this.transitionList.Add(new DragableBezier(new List<Vector2>((IEnumerable<Vector2>)new Vector2[5]
            {
                new Vector2(689f, 813f) + mapOffset,
                new Vector2(631f, 746f) + mapOffset,
                new Vector2(774f, 676f) + mapOffset,
                new Vector2(530f, 699f) + mapOffset,
                new Vector2(503f, 621f) + mapOffset
            }), 0.0075f, 6));
            this.transitionList.Add(new DragableBezier(new List<Vector2>((IEnumerable<Vector2>)new Vector2[8]
            {
                new Vector2(503f, 621f) + mapOffset,
                new Vector2(471f, 566f) + mapOffset,
                new Vector2(426f, 489f) + mapOffset,
                new Vector2(700f, 470f) + mapOffset,
                new Vector2(500f, 356f) + mapOffset,
                new Vector2(503f, 376f) + mapOffset,
                new Vector2(518f, 329f) + mapOffset,
                new Vector2(514f, 278f) + mapOffset
            }), 0.0053f, 8));
            // The final path to the last node uses absolute coordinates with no margin offset,
            // like that node itself.
            this.transitionList.Add(new DragableBezier(new List<Vector2>((IEnumerable<Vector2>)new Vector2[6]
            {
                new Vector2(550f, 238f) ,
                new Vector2(768f, 99f) ,
                new Vector2(748f, -142f) ,
                new Vector2(242f, 11f) ,
                new Vector2(241f, -335f) ,
                new Vector2(606f, -368f)
            }), 0.0045f, 10));
            this.heroiP = new List<Object2D>();
            // Seventy clouds with random type and position inside the lower map area; the name
            // keeps the type so Draw can pick the matching shadow texture.
            this.cloudList = new List<Object2D>();
            for (int index = 0; index < 70; ++index)
            {
                int cloudType = RNG.NextInt(1, 3);
                Object2D object2D = new Object2D(Loader.LoadTexture("Mapa/nuvem" + cloudType.ToString(), Loader.ContentGroup.LEVEL));
                object2D.name = cloudType.ToString();
                object2D.Position = new Vector2((float)RNG.NextInt(200, this.mapBase.Width) + RNG.NextFloat(), (float)RNG.NextInt(450, this.mapBase.Height));
                object2D.setOrigin(0.0f, 0.0f);
                this.cloudList.Add(object2D);
            }
            this.hudHeroi = Loader.LoadTexture("Mapa/Hudheroi", Loader.ContentGroup.LEVEL);
            this.lavaList = new List<AnimatedObject>();
            // Makes 81 lava tiles (9 columns × 9 rows) that share one Position; each differs only
            // in the column- and row-dependent values passed as the last two numeric arguments of
            // AddAnimationC.
            for (int column = 0; column < 9; ++column)
            {
                for (int row = 0; row < 9; ++row)
                {
                    Texture2D texture = Loader.LoadTexture("Mapa/lava", Loader.ContentGroup.LEVEL);
                    AnimatedObject animatedObject = new AnimatedObject(texture);
                    animatedObject.animation.AddAnimationC("idle", texture.Width / 4, texture.Height, 4, 9, Animation.LoopType.InfiniteLoop, 0, 0, texture.Width / 4 * column, texture.Height * row, (Action)null);
                    animatedObject.Position = new Vector2(415f, 196f);
                    animatedObject.animation.SetAnimation("idle", false);
                    this.lavaList.Add(animatedObject);
                }
            }
            int gold = Save.CurrentSave.saveInfo.gold;
            // Zero-padded to four digits, for example 57 becomes "0057"; it is computed only once,
            // when the scene starts.
            this.moneyString = gold.ToString("0000");
            // Counts the save switches that match this pattern and pads the result to two digits,
            // for example 7 becomes "07".
            int musicNotes = SwitchesValuesHelper.CountMusicNotes("F([0-9][0-9]?)A[1-3]MN[0-2]", Save.CurrentSave);
            this.musicNotesString = musicNotes.ToString("00");
            // One dot list per curve, eight in all.
            this.bolinhas = new List<List<MapFaseTrophy>>();
            this.bolinhas.Add(new List<MapFaseTrophy>());
            this.bolinhas.Add(new List<MapFaseTrophy>());
            this.bolinhas.Add(new List<MapFaseTrophy>());
            this.bolinhas.Add(new List<MapFaseTrophy>());
            this.bolinhas.Add(new List<MapFaseTrophy>());
            this.bolinhas.Add(new List<MapFaseTrophy>());
            this.bolinhas.Add(new List<MapFaseTrophy>());
            this.bolinhas.Add(new List<MapFaseTrophy>());
            // Node i is visible once worldsUnlockedOnMap reaches i, and the dots on the path
            // leading to each visible node (curve i - 1) are created already in place.
            for (int faseIndex = 0; faseIndex < this.fases.Count<MelneTia.Objects.MapFaseTrophy>(); ++faseIndex)
            {
                if (faseIndex == 0)
                {
                    this.fases[faseIndex].animation.visible = true;
                    this.fases[faseIndex].animation.SetAnimation("idle", false);
                }
                this.fases[faseIndex].animation.visible = faseIndex <= Save.CurrentSave.saveInfo.worldsUnlockedOnMap;
                if (faseIndex >= 1 && faseIndex <= Save.CurrentSave.saveInfo.worldsUnlockedOnMap)
                {
                    int numBolinhas = this.transitionList[faseIndex - 1].NumBolinhas;
                    for (int bolinhaIndex = 1; bolinhaIndex < numBolinhas + 1; ++bolinhaIndex)
                    {
                        // Dots split the curve evenly without touching its ends: with 3 dots they
                        // sit at t = 0.25, 0.5 and 0.75.
                        MapFaseTrophy mapFaseTrophy = new MapFaseTrophy(Loader.LoadTexture("Mapa/bolinha", Loader.ContentGroup.LEVEL), this.transitionList[faseIndex - 1].getPosition(1f / (float)(numBolinhas + 1) * (float)bolinhaIndex), 13, 8, new Vector2(0.0f, 3f), 1);
                        this.bolinhas[faseIndex - 1].Add(mapFaseTrophy);
                    }
                }
            }
            // A saved position past the last node is clamped to 8, and -1 becomes 0, before it is
            // used as an index.
            this.heroPos = Save.CurrentSave.saveInfo.heroPosOnMap;
            if (this.heroPos > this.fases.Count<MelneTia.Objects.MapFaseTrophy>() - 1)
                this.heroPos = this.fases.Count<MelneTia.Objects.MapFaseTrophy>() - 1;
            Texture2D mapTexture = currentSkin.MapaTexture;
            this.heroi = new AnimatedObject(mapTexture);
            if (this.heroPos == -1)
                this.heroPos = 0;
            this.heroi.Position = this.fases[this.heroPos].Position;
            // The hero sheet is cut into 6 columns and 4 rows; the rows hold horizontal, down, up
            // and "super" in that order. "horizontal" faces right and is mirrored to face left.
            this.heroi.animation.AddAnimationC("horizontal", mapTexture.Width / 6, mapTexture.Height / 4, 6, 6, Animation.LoopType.InfiniteLoop, 0, 0, 0, -mapTexture.Height / 4 / 2, (Action)null);
            this.heroi.animation.AddAnimationC("down", mapTexture.Width / 6, mapTexture.Height / 4, 6, 6, Animation.LoopType.InfiniteLoop, 0, mapTexture.Height / 4, 0, -mapTexture.Height / 4 / 2, (Action)null);
            this.heroi.animation.AddAnimationC("up", mapTexture.Width / 6, mapTexture.Height / 4, 6, 6, Animation.LoopType.InfiniteLoop, 0, mapTexture.Height / 4 * 2, 0, -mapTexture.Height / 4 / 2, (Action)null);
            this.heroi.animation.AddAnimationC("super", mapTexture.Width / 6, mapTexture.Height / 4, 2, 4, Animation.LoopType.InfiniteLoop, 0, mapTexture.Height / 4 * 3, 0, -mapTexture.Height / 3 / 2, (Action)null);
            this.heroi.animation.SetAnimation("horizontal", false);
            // Puts the camera on the hero at once instead of easing toward it from its default
            // position.
            this.camera.HardsetPosition(this.heroi.Position);
            SoundManager.CreateSound("video1", "Content/Mapa/Mapa.ogg", MODE.LOOP_NORMAL | MODE._2D);
            SoundManager.CreateSound("Heroi andando no mapa", "Content/Sound/Mapa/Heroi andando no mapa.ogg", MODE.LOOP_NORMAL | MODE._2D);
            SoundManager.CreateSound("Heroi entrando no mundo", "Content/Sound/Mapa/Heroi entrando no mundo.ogg", MODE.LOOP_OFF | MODE._2D);
            SoundManager.CreateSound("Selection", "Content/Sound/Hud/Selection.ogg", MODE.LOOP_OFF | MODE._2D);
            SoundManager.CreateSound("Nope", "Content/Sound/Hud/Nope.ogg", MODE.LOOP_OFF | MODE._2D);
            SoundManager.CreateSound("Confirm 1", "Content/Sound/Hud/Confirm 1.ogg", MODE.LOOP_OFF | MODE._2D);
            SoundManager.CreateSound("Confirm 2", "Content/Sound/Hud/Confirm 2.ogg", MODE.LOOP_OFF | MODE._2D);
            SoundManager.CreateSound("Cancel", "Content/Sound/Hud/Cancel.ogg", MODE.LOOP_OFF | MODE._2D);
            SoundManager.CreateSound("Zip", "Content/Sound/Mapa/Zip.ogg", MODE.LOOP_OFF | MODE._2D);
            Channel channel = SoundManager.PlaySound("video1", false, ChannelGroupManager.SceneMusic);
            // The footstep loop starts now and is paused every frame by Update whenever the hero
            // is not moving.
            this.walkSound = SoundManager.PlaySceneSoundFX("Heroi andando no mapa", true);
            // If progress was earned elsewhere since the map was last shown, the map count catches
            // up and the newest path is animated, but only for world positions 1-8.
            if (Save.CurrentSave.saveInfo.worldsUnlocked > Save.CurrentSave.saveInfo.worldsUnlockedOnMap)
            {
                Save.CurrentSave.saveInfo.worldsUnlockedOnMap = Save.CurrentSave.saveInfo.worldsUnlocked;
                if (Save.CurrentSave.saveInfo.worldsUnlocked < 9)
                    this.unlockWorld(Save.CurrentSave.saveInfo.worldsUnlocked, false);
            }
            // A fresh save (-1) reveals node 0 straight away, with no sweep; unlockWorld then
            // lifts worldsUnlocked to 0.
            if (Save.CurrentSave.saveInfo.worldsUnlocked == -1)
            {
                Trace.WriteLine("Save.CurrentSave.saveInfo.worldsUnlockedOnMap = 0; BECAUSE IT WAS -1; MAP");
                Save.CurrentSave.saveInfo.worldsUnlockedOnMap = 0;
                this.unlockWorld(0, false);
            }
            Save.SaveGame();
            this.transitioningIn = true;
            // Only one hint is shown per visit: the first DLC hint takes priority over the second,
            // and with neither condition met textBox stays null.
            if (!Save.CurrentSave.saveInfo.globalSwitches.GetSwitchValue("act93Beaten") && Save.CurrentSave.saveInfo.hasCrossbow && (!Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("HeroiTemChaveDLCMortos").value && SteamManager.ALendaDosMortosAvaiable))
            {
                this.textBox = new Textbox(LanguageManager.GetHUDString("map_dlcmortos"), "Left", true, 4);
                this.textBox.Position = new Vector2(340f, 283f);
                this.textBox.timer = 420;
            }
            else
            {
                if (Save.CurrentSave.saveInfo.globalSwitches.GetSwitchValue("act111Beaten") || !Save.CurrentSave.saveInfo.hasAirHookshotUpgrade || !Save.CurrentSave.saveInfo.globalSwitches.GetSwitchValue("world10Beaten"))
                    return;
                this.textBox = new Textbox(LanguageManager.GetHUDString("map_dlcpraia"), "Left", true, 4);
                this.textBox.Position = new Vector2(340f, 283f);
                this.textBox.timer = 420;
            }
        }
        /// <summary>
        /// Converts a world number to its map node: worlds 0 and 1 swap places (world 1 is node 0,
        /// world 0 is node 1), worlds 2-8 keep their number, and anything above 8 maps to node 1.
        /// Values below 0 pass through unchanged, for example -3 returns -3.
        /// </summary>
        internal static int GetCurrentMapPos(int currentWorld)
        {
            if (currentWorld == 1)
                return 0;
            if (currentWorld == 0)
                return 1;
            if (currentWorld <= 8)
                return currentWorld;
            return 1;
        }
        /// <summary>
        /// Raises worldsUnlocked to at least worldPos (it never lowers it), copies it to the map
        /// counter and saves. Position 0 is revealed immediately; any other position starts the
        /// camera sweep along curve worldPos - 1. Unlocking position 2 without gambiarra first
        /// sweeps to node 1 after a 30-frame delay, and when node 1 appears updateNewWorldAnimation
        /// calls unlockWorld(2, true), which then runs the sweep to node 2.
        /// </summary>
        private void unlockWorld(int worldPos, bool gambiarra = false)
        {
            Save.CurrentSave.saveInfo.worldsUnlocked = MathHelper.Max(Save.CurrentSave.saveInfo.worldsUnlocked, worldPos);
            Save.CurrentSave.saveInfo.worldsUnlockedOnMap = Save.CurrentSave.saveInfo.worldsUnlocked;
            Trace.WriteLine("Save.CurrentSave.saveInfo.worldsUnlocked WAS SET TO + " + Save.CurrentSave.saveInfo.worldsUnlocked.ToString() + " IN unlockWorld() ON MAP");
            Trace.WriteLine("Save.CurrentSave.saveInfo.worldsUnlockedOnMap WAS SET TO + " + Save.CurrentSave.saveInfo.worldsUnlockedOnMap.ToString() + " IN unlockWorld() ON MAP");
            Save.SaveGame();
            if (worldPos == 0)
            {
                this.fases[0].animation.visible = true;
                this.fases[0].animation.SetAnimation("unlock", false);
                SoundManager.PlaySceneSoundFX("Zip", false);
                Trace.WriteLine("FASE 1 UNLOCKED");
            }
            else
            {
                // Starts the sweep with a 60-frame delay; updateNewWorldAnimation then drives it.
                this.animatingNewWorld = true;
                this.newWorldAnimationCounter = 0.0f;
                this.animationToWorld = worldPos;
                this.counterBegingNewWorldAnimation = 60f;
                if (gambiarra || this.animationToWorld != 2)
                    return;
                --this.animationToWorld;
                this.counterBegingNewWorldAnimation = 30f;
            }
        }
        /// <summary>
        /// Advances everything on the map each frame; input is read only in the state-dependent
        /// switch at the end.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Must run before the direction check so that lastHeroPosition holds the position from
            // the previous frame.
            this.updateHero(gameTime);
            bool flag = this.UpdateTransition();
            // Changes scene once fading in is over and drawAlpha has reached 1, which happens
            // after the back handler or another caller has set transitioningOut and nextScene.
            if (!this.transitioningIn && (double)this.drawAlpha >= 1.0)
            {
                if (this.nextScene == "menu")
                    SceneManager.SetScene((SceneBase)new Menu(), false, true);
                if (this.nextScene == "stage")
                    SceneManager.SetScene((SceneBase)new StageLoading(), false, true, new int[3]
                    {
                        this.nextWorld,
                        this.nextStage,
                        0
                    });
            }
            if (this.textBox != null)
            {
                this.textBox.Update(gameTime);
                if (this.textBox.kill)
                    this.textBox = (Textbox)null;
            }
            this.cursor.Update();
            // During an unlock sweep the camera target is set by updateNewWorldAnimation instead
            // of following the hero.
            if (!this.animatingNewWorld)
                this.camera.position = this.heroi.Position;
            this.camera.Update();
            // The ship is pinned to a fixed map coordinate every frame.
            this.ship.Position = new Vector2(1144f, -487f);
            this.ship.Update(gameTime);
            this.updateNewWorldAnimation();
            foreach (AnimatedObject lava in this.lavaList)
                lava.Update(gameTime);
            foreach (DragableBezier transition in this.transitionList)
                transition.Update(this.camera);
            foreach (MelneTia.Objects.MapFaseTrophy fase in this.fases)
                fase.Update(gameTime);
            // Clouds drift left by 0.03 px per frame and wrap to just past the right edge of the
            // map once x drops below 60.
            foreach (Object2D cloud in this.cloudList)
            {
                cloud.Position.X -= 0.03f;
                if ((double)cloud.Position.X < 60.0)
                    cloud.Position.X = (float)(this.mapBase.Width + cloud.texture.Width / 2);
            }
            foreach (List<MelneTia.Objects.MapFaseTrophy> bolinha in this.bolinhas)
            {
                foreach (MelneTia.Objects.MapFaseTrophy mapFaseTrophy in bolinha)
                    mapFaseTrophy.Update(gameTime);
            }
            // In OnMap the player can move, select a node or go back; in FaseSelected the summary
            // panel handles input while any movement already under way is still carried on.
            switch (this.mapState)
            {
                case MapState.OnMap:
                    this.verifyFaseChange();
                    this.verifyFaseSelection();
                    this.updateHeroPositionChange();
                    this.verifyHeroDirection();
                    // Footsteps are audible only while the hero is travelling along a curve.
                    this.walkSound.setPaused(!this.transitionLeft && !this.transitionRight);
                    // Going back starts a fade-out to the menu from alpha 0; the transitioningOut
                    // check stops a second press from restarting it.
                    if (!Controller.IsBackPressed() || this.transitioningOut)
                        break;
                    this.transitioningOut = true;
                    this.transitioningIn = false;
                    this.nextScene = "menu";
                    this.drawAlpha = 0.0f;
                    break;
                case MapState.FaseSelected:
                    this.sumario.Update(gameTime);
                    this.updateHeroPositionChange();
                    this.verifyHeroDirection();
                    break;
            }
        }
        /// <summary>
        /// Stores the old position first, so that the movement delta covers exactly one update.
        /// </summary>
        private void updateHero(GameTime gameTime)
        {
            this.lastHeroPosition = this.heroi.Position;
            this.heroi.Update(gameTime);
        }
        /// <summary>
        /// Runs the unlock sweep. After the start delay the counter rises by 0.015 per frame: at
        /// 0..1 the camera follows the curve, dots appear along the way, at 1.3 the node is
        /// revealed, from 3 the camera moves back toward the hero, and past 4 the sweep ends (about
        /// 267 frames after the delay).
        /// </summary>
        private void updateNewWorldAnimation()
        {
            if (!this.animatingNewWorld)
                return;
            // Post-decrement: a delay of 60 skips exactly 60 frames before the sweep starts.
            if ((double)this.counterBegingNewWorldAnimation-- > 0.0)
                return;
            // A lower tween factor makes the camera trail its target more smoothly during the
            // sweep.
            this.newWorldAnimationCounter += 0.015f;
            this.camera.tweenFactor = 0.02f;
            // Progress is clamped to 1, so the camera rests at the end of the curve between 1 and
            // 3.
            this.camera.position = this.transitionList[this.animationToWorld - 1].getPosition(MathHelper.Clamp(this.newWorldAnimationCounter, 0f, 1f));
            for (int index = 1; index < this.transitionList[this.animationToWorld - 1].NumBolinhas + 1; ++index)
            {
                // Dot i appears once progress passes i / n and at most once, because the list must
                // still hold fewer than i dots. With n = 4, the dots appear at progress 0.25, 0.5,
                // 0.75 and 1.0 and are placed at t = 0.2, 0.4, 0.6 and 0.8, which matches the
                // spacing used in Start.
                if ((double)this.newWorldAnimationCounter > 1.0 / (double)this.transitionList[this.animationToWorld - 1].NumBolinhas * (double)index && this.bolinhas[this.animationToWorld - 1].Count < index)
                {
                    MapFaseTrophy mapFaseTrophy = new MapFaseTrophy(Loader.LoadTexture("Mapa/bolinha", Loader.ContentGroup.LEVEL), this.transitionList[this.animationToWorld - 1].getPosition(1f / ((float)this.transitionList[this.animationToWorld - 1].NumBolinhas + 1f) * (float)index), 13, 8, new Vector2(0.0f, 3f), 1);
                    mapFaseTrophy.PlayHeroEnterAnimation();
                    this.bolinhas[this.animationToWorld - 1].Add(mapFaseTrophy);
                }
            }
            // 1.3 is reached about 87 frames after the sweep starts; the visibility check makes
            // the unlock animation and the Zip sound run only once.
            if ((double)this.newWorldAnimationCounter >= 1.3 && !this.fases[this.animationToWorld].animation.visible)
            {
                this.fases[this.animationToWorld].animation.visible = true;
                this.fases[this.animationToWorld].animation.SetAnimation("unlock", false);
                SoundManager.PlaySceneSoundFX("Zip", false);
                // This is the second half of the world-2 chain started in unlockWorld; passing
                // true stops the redirect from firing again.
                if (this.animationToWorld == 1)
                    this.unlockWorld(2, true);
            }
            // Moves the camera from the curve's end back toward the hero; the factor (progress -
            // 3) × 1.45 reaches 1 at about progress 3.69.
            if ((double)this.newWorldAnimationCounter > 3.0)
                this.camera.position = Vector2.Lerp(this.transitionList[this.animationToWorld - 1].getPosition(1f), this.heroi.Position, (this.newWorldAnimationCounter - 3f) * 1.45f);
            // Once the sweep ends, the camera returns to its normal tween factor.
            if ((double)this.newWorldAnimationCounter <= 4.0)
                return;
            this.animatingNewWorld = false;
            this.camera.tweenFactor = 0.04f;
        }
        /// <summary>
        /// Turns the keys pressed this frame into a start, reversal or refusal of movement along
        /// the curves. Whether a key means forward or back comes from dirArray for the current or
        /// target node; reversing mid-path needs the key opposite to the hero's facing.
        /// </summary>
        private void verifyFaseChange()
        {
            if (this.animatingNewWorld)
                return;
            // Each direction is turned into 0 or 1 so that it can be weighted and summed.
            int up = Convert.ToInt32(Controller.KeyPressed(KeyAction.Command.UP));
            int down = Convert.ToInt32(Controller.KeyPressed(KeyAction.Command.DOWN));
            int left = Convert.ToInt32(Controller.KeyPressed(KeyAction.Command.LEFT));
            int right = Convert.ToInt32(Controller.KeyPressed(KeyAction.Command.RIGHT));
            // Facing is read from the current animation name rather than stored separately.
            bool isSuper = this.heroi.animation.currentAnimation.name == "super";
            int facingUp = Convert.ToInt32(this.heroi.animation.currentAnimation.name == "up");
            int facingDown = Convert.ToInt32(this.heroi.animation.currentAnimation.name == "down");
            // Because | binds tighter than &&, this reads as ("horizontal" or "super") and
            // flipped; facingRight is the same test with not flipped.
            int facingLeft = Convert.ToInt32(this.heroi.animation.currentAnimation.name == "horizontal" | isSuper && this.heroi.animation.flippedHorizontally);
            int facingRight = Convert.ToInt32(this.heroi.animation.currentAnimation.name == "horizontal" | isSuper && !this.heroi.animation.flippedHorizontally);
            // With no direction pressed, nothing changes.
            if (!Controller.KeyPressed(KeyAction.Command.LEFT) && !Controller.KeyPressed(KeyAction.Command.DOWN) && (!Controller.KeyPressed(KeyAction.Command.RIGHT) && !Controller.KeyPressed(KeyAction.Command.UP)))
                return;
            int direction = 0;
            int facingSum = 0;
            int pressedSum = 0;
            // +1 while moving right, -1 while moving left. After clamping, only a move right
            // shifts the dirArray row, to the target node heroPos + 1.
            int offset = Convert.ToInt32(this.transitionRight) - Convert.ToInt32(this.transitionLeft);
            int clampedOffset = Math.Max(0, Math.Min(offset, this.fases.Count<MelneTia.Objects.MapFaseTrophy>() - 1));
            // Weights up = 1, down = 2, left = 3, right = 4 encode both the pressed keys and the
            // facing, while direction adds up the forward/back sign of each pressed key.
            for (int i = 0; i < 4; ++i)
            {
                direction += this.dirArray[this.heroPos + clampedOffset, i] * (i == 0 ? up : (i == 1 ? down : (i == 2 ? left : right)));
                pressedSum += (i == 0 ? up : (i == 1 ? down : (i == 2 ? left : right))) * (i + 1);
                facingSum += ((i == 0 ? facingUp : (i == 1 ? facingDown : (i == 2 ? facingLeft : facingRight))) * (i + 1));
            }
            // A sum of 3 (up with down) or 7 (left with right) means the pressed key is opposite
            // to the facing. For example, pressing left (3) while facing right (4) gives 7.
            bool reversing = false;
            if (pressedSum + facingSum == 3 || pressedSum + facingSum == 7)
                reversing = true;
            // Opposing keys can add up to 0, which refuses the move; larger sums are clamped to
            // ±1.
            int clampedDirection = Math.Max(-1, Math.Min(direction, 1));
            if (clampedDirection == -1)
            {
                // From rest, moving back starts at the end of curve heroPos - 1, hence counter 1;
                // node 0 has no previous node.
                if (!this.transition)
                {
                    if (this.heroPos <= 0)
                        return;
                    this.transitionCounter = 1f;
                    this.transitionLeft = true;
                }
                else if (this.transitionRight)
                {
                    // Turning back mid-path: incrementing heroPos keeps the hero on the same curve
                    // (a move left uses curve heroPos - 1), and transitionCounter is kept so the
                    // hero continues from where it is. While "super", pressing only down
                    // (pressedSum 2) also counts as reversing.
                    if (!reversing && (!isSuper || pressedSum != 2))
                        return;
                    ++this.heroPos;
                    this.transitionRight = false;
                    this.transitionLeft = true;
                }
                else
                {
                    // Moving left when the net sign is back while the key opposes the facing
                    // switches to moving right; decrementing heroPos again keeps the same curve.
                    if (!this.transitionLeft || !reversing)
                        return;
                    --this.heroPos;
                    this.transitionRight = true;
                    this.transitionLeft = false;
                }
            }
            else
            {
                // The hero can never go past the highest unlocked world, neither from rest nor by
                // reversing.
                if (clampedDirection != 1 || this.heroPos >= Save.CurrentSave.saveInfo.worldsUnlocked)
                    return;
                if (!this.transition)
                {
                    // A move forward from rest starts at t = 0 of curve heroPos and needs a next
                    // node that is visible.
                    if (this.heroPos >= this.fases.Count<MelneTia.Objects.MapFaseTrophy>() - 1 || !this.fases[this.heroPos + 1].visible)
                        return;
                    this.transitionCounter = 0.0f;
                    this.transitionRight = true;
                }
                else if (this.transitionLeft)
                {
                    // Mirror of the case above: while "super", pressing only up (pressedSum 1)
                    // also reverses a move left into a move right.
                    if (!reversing && (!isSuper || pressedSum != 1))
                        return;
                    --this.heroPos;
                    this.transitionLeft = false;
                    this.transitionRight = true;
                }
                else
                {
                    if (!this.transitionRight || !reversing)
                        return;
                    ++this.heroPos;
                    this.transitionLeft = true;
                    this.transitionRight = false;
                }
            }
        }
        /// <summary>
        /// Moves the hero along the active curve by that curve's Velocity per frame. The clamp
        /// makes the counter land exactly on 1 or 0, which is what triggers arrival; for example, a
        /// Velocity of 0.007 takes 143 frames to cross a curve.
        /// </summary>
        private void updateHeroPositionChange()
        {
            if (this.transitionRight)
            {
                this.transitionCounter = MathHelper.Clamp(this.transitionCounter + this.transitionList[this.heroPos].Velocity, 0f, 1f);
                this.heroi.Position = this.transitionList[this.heroPos].getPosition(this.transitionCounter);
                // On arrival the hero belongs to the next node, which plays its enter animation.
                if ((double)this.transitionCounter == 1.0)
                {
                    ++this.heroPos;
                    this.fases[this.heroPos].PlayHeroEnterAnimation();
                    this.transitionRight = false;
                    SoundManager.PlaySceneSoundFX("Heroi entrando no mundo", false);
                }
            }
            if (!this.transitionLeft)
                return;
            // A move left runs backwards along the curve that ends at the current node.
            this.transitionCounter = MathHelper.Clamp(this.transitionCounter - this.transitionList[this.heroPos - 1].Velocity, 0f, 1f);
            this.heroi.Position = this.transitionList[this.heroPos - 1].getPosition(this.transitionCounter);
            if ((double)this.transitionCounter != 0.0)
                return;
            --this.heroPos;
            this.fases[this.heroPos].PlayHeroEnterAnimation();
            this.transitionLeft = false;
            SoundManager.PlaySceneSoundFX("Heroi entrando no mundo", false);
        }
        /// <summary>
        /// Stores the map position and saves, then gives Save.StageSave its own saveInfo, cloned
        /// from the current one in the same slot.
        /// </summary>
        public void SaveStuff()
        {
            Save.CurrentSave.saveInfo.heroPosOnMap = this.heroPos;
            Save.SaveGame();
            Save.StageSave = new Save(Save.CurrentSave.saveSlot);
            Save.StageSave.saveInfo = Save.CurrentSave.saveInfo.Clone();
        }
        /// <summary>
        /// Opens the node's summary panel, or for node 1 loads its stage directly. It is ignored
        /// while the hero is moving.
        /// </summary>
        private void verifyFaseSelection()
        {
            if (this.transition || !Controller.IsSelectPressed())
                return;
            SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(0.45f);
            this.mapState = MapState.FaseSelected;
            // Node 0 passes 1 to the summary and node 1 loads world 0, the same 0/1 swap as in
            // GetCurrentMapPos.
            if (this.heroPos == 0)
                this.sumario = new FaseSumario(3, 1, this.fases[this.heroPos].Position + new Vector2(-32f, -90f), this);
            // Node 1 skips the summary: it saves first and then loads stage 1 of world 0.
            if (this.heroPos == 1)
            {
                this.SaveStuff();
                SceneManager.SetScene((SceneBase)new StageLoading(), false, true, new int[3]
                {
                    0,
                    1,
                    0
                });
            }
            if (ExtensionMethods.Between(this.heroPos, 2f, 6f))
                this.sumario = new FaseSumario(3, this.heroPos, this.fases[this.heroPos].Position + new Vector2(-32f, -90f), this);
            // The last two nodes use a different first argument and a slightly different panel
            // offset.
            if (this.heroPos != 7 && this.heroPos != 8)
                return;
            this.sumario = new FaseSumario(2, this.heroPos, this.fases[this.heroPos].Position + new Vector2(-26f, -90f), this);
        }
        /// <summary>
        /// Chooses the hero's animation and mirroring from this frame's movement, then adds the
        /// "super" cases for the last path and the last node and fades out afterimages.
        /// </summary>
        private void verifyHeroDirection()
        {
            Vector2 movement = this.heroi.Position - this.lastHeroPosition;
            // The vertical animation wins only when vertical movement is strictly larger; ties and
            // standing still fall to "horizontal", and zero movement faces right without flipping.
            if ((double)Math.Abs(movement.Y) > (double)Math.Abs(movement.X))
            {
                if ((double)movement.Y >= 0.0)
                {
                    this.heroi.animation.SetAnimation("down", false);
                    this.heroi.animation.flip = SpriteEffects.None;
                }
                else
                {
                    this.heroi.animation.SetAnimation("up", false);
                    this.heroi.animation.flip = SpriteEffects.None;
                }
            }
            else if ((double)movement.X >= 0.0)
            {
                this.heroi.animation.SetAnimation("horizontal", false);
                this.heroi.animation.flip = SpriteEffects.None;
            }
            else
            {
                this.heroi.animation.SetAnimation("horizontal", false);
                this.heroi.animation.flip = SpriteEffects.FlipHorizontally;
            }
            // Hovering is switched off every frame and on again only while the hero rests on the
            // last node.
            this.oscilateVertically = false;
            // Both cases describe travel on curve 7 (right from node 7, left from node 8); each
            // frame there uses "super" and drops an afterimage 7 px above the hero.
            if (this.heroPos == 7 && this.transitionRight)
            {
                this.heroi.animation.SetAnimation("super", false);
                if ((double)movement.X >= 0.0)
                    this.heroi.animation.flip = SpriteEffects.None;
                else
                    this.heroi.animation.flip = SpriteEffects.FlipHorizontally;
                Object2D object2D = new Object2D(Loader.LoadTexture("Mapa/heroiP", Loader.ContentGroup.LEVEL));
                object2D.Position = this.heroi.Position + new Vector2(0.0f, -7f);
                object2D.effect = this.heroi.animation.flip;
                object2D.setOrigin(0.5f, 1f);
                // Afterimages start at alpha 0.6 and lose 0.08 per frame, so each one is gone
                // after 8 frames.
                object2D.alpha = 0.6f;
                this.heroiP.Add(object2D);
            }
            else if (this.heroPos == 8 && this.transitionLeft)
            {
                this.heroi.animation.SetAnimation("super", false);
                if ((double)movement.X >= 0.0)
                    this.heroi.animation.flip = SpriteEffects.None;
                else
                    this.heroi.animation.flip = SpriteEffects.FlipHorizontally;
                Object2D object2D = new Object2D(Loader.LoadTexture("Mapa/heroiP", Loader.ContentGroup.LEVEL));
                object2D.Position = this.heroi.Position + new Vector2(0.0f, -7f);
                object2D.effect = this.heroi.animation.flip;
                object2D.setOrigin(0.5f, 1f);
                object2D.alpha = 0.6f;
                this.heroiP.Add(object2D);
            }
            else if (this.heroPos == 8 && !this.transition)
            {
                // At rest on the last node, the hero hovers with a phase that advances by 0.025
                // per frame.
                this.heroi.animation.SetAnimation("super", false);
                this.heroi.animation.flip = SpriteEffects.None;
                this.oscilateVertically = true;
                this.verticalOscilation += 0.025f;
            }
            // Eases 4% per frame toward a ±3 px sine offset while hovering, and back to zero
            // otherwise, so the bob fades in and out smoothly.
            this.heroi.drawOffset = Vector2.Lerp(this.heroi.drawOffset, this.oscilateVertically ? new Vector2(0.0f, (float)(Math.Sin((double)this.verticalOscilation) * 3.0)) : Vector2.Zero, 0.04f);
            for (int index = 0; index < this.heroiP.Count<Object2D>(); ++index)
            {
                this.heroiP[index].alpha -= 0.08f;
                if ((double)this.heroiP[index].alpha <= 0.0)
                    this.heroiP.RemoveAt(index);
            }
        }
        /// <summary>
        /// Draws in two passes into the HUD render target: world content through the camera
        /// transform with point sampling, then HUD elements in screen space, then the scene
        /// overlay.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            HeroGame.Self.GraphicsDevice.SetRenderTarget(HeroGame.Self.HudRenderTarget);
            HeroGame.Self.GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, (DepthStencilState)null, (RasterizerState)null, (Effect)null, new Matrix?(this.camera.CalculateTransformMatrix()));
            // Lava is drawn first so that the map images cover it where they are opaque.
            foreach (AnimatedObject lava in this.lavaList)
                lava.Draw(spriteBatch);
            // The upper and lower map images are placed so that they meet at the coordinates used
            // for the camera bounds.
            spriteBatch.Draw(this.mapBase, new Vector2(30f, -658f), Color.White);
            spriteBatch.Draw(this.mapBase2, new Vector2(30f, 614f), Color.White);
            foreach (List<MelneTia.Objects.MapFaseTrophy> bolinha in this.bolinhas)
            {
                foreach (MelneTia.Objects.MapFaseTrophy mapFaseTrophy in bolinha)
                    mapFaseTrophy.Draw(spriteBatch);
            }
            foreach (MelneTia.Objects.MapFaseTrophy fase in this.fases)
                fase.Draw(spriteBatch);
            foreach (Object2D object2D in this.heroiP)
                object2D.Draw(spriteBatch);
            // The hero sprite is drawn only while moving or while resting on the last node; at
            // other nodes it is hidden.
            if (this.transition || this.heroPos == 8 && !this.transition)
                this.heroi.Draw(spriteBatch);
            foreach (DragableBezier transition in this.transitionList)
                transition.Draw(spriteBatch);
            // All shadows are drawn before any cloud, 55 px below their clouds, so no shadow
            // covers a cloud; every type other than "1" uses the second shadow texture.
            foreach (Object2D cloud in this.cloudList)
            {
                Texture2D texture = cloud.name == "1" ? this.sombra1 : this.sombra2;
                spriteBatch.Draw(texture, cloud.Position + new Vector2(0.0f, 55f), Color.White);
            }
            foreach (Object2D cloud in this.cloudList)
                cloud.Draw(spriteBatch);
            this.ship.Draw(spriteBatch);
            switch (this.mapState)
            {
                case MapState.OnMap:
                    // The cursor sits 60 px above the hero's node and is hidden while the hero
                    // moves.
                    if (!this.transition)
                        this.cursor.Draw(spriteBatch, this.fases[this.heroPos].Position - new Vector2(0.0f, 60f));
                    break;
                case MapState.FaseSelected:
                    this.sumario.Draw(spriteBatch);
                    break;
            }
            spriteBatch.End();
            // Second batch with no transform, so HUD positions are screen pixels.
            spriteBatch.Begin(SpriteSortMode.Deferred, (BlendState)null, (SamplerState)null, (DepthStencilState)null, (RasterizerState)null, (Effect)null, new Matrix?());
            spriteBatch.Draw(this.hud, Vector2.Zero, Color.White);
            spriteBatch.Draw(this.hudHeroi, Vector2.Zero, Color.White);
            this.corpo.Draw(spriteBatch);
            // Icon positions are given with a shared shift; for example, the fireball at (270,
            // 116) ends up at (6, 31).
            Vector2 iconOffset = new Vector2(-264f, -85f);
            if (Save.CurrentSave.saveInfo.hasFireball)
                spriteBatch.Draw(this.fireball, new Vector2(270f, 116f) + iconOffset, Color.White);
            if (Save.CurrentSave.saveInfo.hasInvisPot)
                spriteBatch.Draw(this.potionInvs, new Vector2(291f, 95f) + iconOffset, Color.White);
            if (Save.CurrentSave.saveInfo.hasShieldUpgrade)
                spriteBatch.Draw(this.shieldUpgrade, new Vector2(291f, 138f) + iconOffset, Color.White);
            if (Save.CurrentSave.saveInfo.hasDash)
                spriteBatch.Draw(this.dashUpgrade, new Vector2(312f, 116f) + iconOffset, Color.White);
            if (Save.CurrentSave.saveInfo.hasDoubleJump)
                spriteBatch.Draw(this.doubleJump, new Vector2(333f, 95f) + iconOffset, Color.White);
            if (Save.CurrentSave.saveInfo.hasHookshot)
                spriteBatch.Draw(this.gancho, new Vector2(333f, 137f) + iconOffset, Color.White);
            if (Save.CurrentSave.saveInfo.hasCrossbow)
                spriteBatch.Draw(this.bumerang, new Vector2(354f, 116f) + iconOffset, Color.White);
            if (Save.CurrentSave.saveInfo.itemSlot1 != null)
                ExtensionMethods.DrawCentered(spriteBatch, ConsumablesTextures.GetConsumableTexture(Save.CurrentSave.saveInfo.itemSlot1), new Vector2(45f, 302f), Color.White, 0.0f);
            if (Save.CurrentSave.saveInfo.itemSlot2 != null)
                ExtensionMethods.DrawCentered(spriteBatch, ConsumablesTextures.GetConsumableTexture(Save.CurrentSave.saveInfo.itemSlot2), new Vector2(91f, 302f), Color.White, 0.0f);
            // Gold and note counts show the strings built in Start, so they do not change while
            // the scene is open.
            this.font.DrawText(spriteBatch, new Vector2(30f, 333f), this.moneyString, Color.White, FontRenderer.TextAlignment.Left, 0);
            this.font.DrawText(spriteBatch, new Vector2(104f, 333f), this.musicNotesString, Color.White, FontRenderer.TextAlignment.Left, 0);
            if (this.textBox != null)
                this.textBox.Draw(spriteBatch);
            spriteBatch.End();
            // The overlay is drawn after the HUD batch has ended, on top of everything.
            this.DrawOverlay(spriteBatch);
        }
        /// <summary>
        /// OnMap: the player moves and selects nodes. FaseSelected: the summary panel for the
        /// chosen node is open.
        /// </summary>
        public enum MapState
        {
            OnMap,
            FaseSelected
        }
    }
}
