/*
 * Places four side-by-side rectangles and four music event areas for one event group ID. When the
 * hero overlaps one of the rectangles, that quarter's music event fires. PostInitialize must run
 * before OnMusicTrigger or Draw, because the rectangle array is only created there. The rectangles
 * come from the music info when its group holds exactly four of them. Otherwise they are cut in
 * equal strips from the constructor's rectangle. Draw outlines all four in a random color, and
 * only in debug mode.
 */
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Engine.Music;

namespace MelneTia.Objects.Events.Music
{
    class EventBlock : Object2D
    {
        MusicInfo.EventArea[] eventArea = new MusicInfo.EventArea[4];

        Rectangle[] area;
        int ID;
        Rectangle storedArea;
        Color blockColor;

        public readonly bool HighPriority;

        public EventBlock(Rectangle area, int ID, bool highPriority) : base(null)
        {
            // Keeps only the first quarter of the given width. With integer division, a width of
            // 402 gives strips 100 wide, so the last 2 pixels fall outside every strip.
            storedArea = new Rectangle(area.X, area.Y, area.Width / 4, area.Height);
            this.ID = ID;
            blockColor = new Color(RNG.NextInt(0, 255), RNG.NextInt(0, 255), RNG.NextInt(0, 255));
            this.HighPriority = highPriority;

            this.collidesWithSolid = false;
            ignoresCollision = true;
        }

        public void PostInitialize()
        {
            area = new Rectangle[4];
            // With no event groups loaded, the rectangles stay at their default empty value and no
            // events are looked up.
            if (MusicManager.Self.info.eventGroupList.Count == 0)
                return;

            try
            {
                if (MusicManager.Self.info.eventGroupList[ID].rectangleList.Count == 4)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        area[i] = MusicManager.Self.info.eventGroupList[ID].rectangleList[i];
                    }
                }
                else
                {
                    // Fallback strips. For an area at X = 0 with width 400, the strips start at X
                    // 0, 100, 200 and 300, each 100 wide and as tall as the area.
                    area[0] = storedArea;
                    area[1] = new Rectangle(storedArea.X + storedArea.Width, storedArea.Y, storedArea.Width, storedArea.Height);
                    area[2] = new Rectangle(storedArea.X + storedArea.Width * 2, storedArea.Y, storedArea.Width, storedArea.Height);
                    area[3] = new Rectangle(storedArea.X + storedArea.Width * 3, storedArea.Y, storedArea.Width, storedArea.Height);
                }

                for (int i = 0; i < 4; i++)
                {
                    eventArea[i] = MusicManager.Self.GetEvent(ID, i);
                }
            }
            catch
            {
                // Any failure in the lookups, such as an ID beyond the group list, removes this
                // block instead of letting the exception escape.
                kill = true;
            }
        }

        public bool OnMusicTrigger()
        {
            int areaCollided = -1;
            // Quarters are tested in index order, so when the hero overlaps two of them only the
            // lower index fires. At most one event fires per call.
            for (int i = 0; i < 4; i++)
            {
                if (Sandbox.Self.hero.collisionBounds.Intersects(area[i]))
                {
                    areaCollided = i;
                    eventArea[i].Trigger(0);
                    return true;
                }
            }
            return false;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (HeroGame.DrawDebug)
            {
                spriteBatch.DrawRectangle(area[0], blockColor);
                spriteBatch.DrawRectangle(area[1], blockColor);
                spriteBatch.DrawRectangle(area[2], blockColor);
                spriteBatch.DrawRectangle(area[3], blockColor);
            }
        }

        void DeserializeEvents()
        {
        }
    }
}
