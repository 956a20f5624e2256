/*
 * Shows the two consumable slots as overlapping boxes near the top of the screen and animates them
 * trading places when the hero's selected slot changes. Update reads the hero's selection only
 * when the swap counter rests at 0 or 20. It then steps the counter toward the matching end and
 * lerps both boxes from it. Draw stacks the boxes by depth and is skipped while a Scoreboard is in
 * the HUD.
 */
using MelneTia.Objects.Consumables;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using static MelneTia.Save;

namespace MelneTia.HUD
{
    class ConsumablesHud:HudPart
    {
        /// <summary>
        /// Runs from 0, with slot one in front, to 20, with slot two in front; values in between
        /// mean a swap is under way.
        /// </summary>
        private int _flipCounter = 0;

        private bool _firstSelected = true;

        private Texture2D _bg;
        private Vector2 _pos1;
        private Vector2 _pos2;
        private Vector2 _targetPos1;
        private Vector2 _targetPos2;

        public ConsumablesHud() {
            _bg = Loader.LoadTexture("Hud/item_box", Loader.ContentGroup.LEVEL);
            _pos1 = _targetPos1 = new Vector2(777 + 16, 0 + 16);
            _pos2 = _targetPos2 = new Vector2(777 + 32, 0 + 2);
        }

        public override void Update()
        {
            // Reading only at rest lets a swap that has started finish before a new selection can
            // reverse it.
            if (_flipCounter == 0 || _flipCounter == 20)
            {
                _firstSelected = Scenes.Sandbox.Self.hero.firstItemSelected;
            }
            UpdatePositions();
        }

        private void UpdatePositions() {
            if (_firstSelected)
                _flipCounter = _flipCounter.StepTowards(0, 1);
            else
                _flipCounter = _flipCounter.StepTowards(20, 1);

            // Both boxes use the same factor in opposite directions. At counter 10 each sits
            // halfway between (793, 16) and (809, 2), at (801, 9), and at 20 they have fully
            // traded places; X is then cut to whole pixels.
            _pos2 = Vector2.Lerp(_targetPos2, _targetPos1, _flipCounter / 20f);
            _pos2.X = _pos2.intX();

            _pos1 = Vector2.Lerp(_targetPos1, _targetPos2, _flipCounter / 20f);
            _pos1.X = _pos1.intX();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if(IsScoreboardShowing()) {
                return;
            }

            SaveInfo sinfo = StageSave.saveInfo;

            // The box with the larger Y sits lower and is drawn last, so it covers the other; at
            // the starting targets that is slot one, at Y 16 against 2.
            if (_pos1.Y > _pos2.Y)
            {
                spriteBatch.Draw(_bg, _pos2, Color.White);
                if (StageSave.saveInfo.itemSlot2 != null)
                {
                    spriteBatch.DrawCentered(ConsumablesTextures.GetConsumableTexture(sinfo.itemSlot2), _pos2 + new Vector2(21), Color.White);
                }

                spriteBatch.Draw(_bg, _pos1, Color.White);
                if (StageSave.saveInfo.itemSlot1 != null)
                {
                    spriteBatch.DrawCentered(ConsumablesTextures.GetConsumableTexture(sinfo.itemSlot1), _pos1 + new Vector2(21), Color.White);
                }
            }
            else
            {
                spriteBatch.Draw(_bg, _pos1, Color.White);
                if (StageSave.saveInfo.itemSlot1 != null)
                {
                    spriteBatch.DrawCentered(ConsumablesTextures.GetConsumableTexture(sinfo.itemSlot1), _pos1 + new Vector2(21), Color.White);
                }

                spriteBatch.Draw(_bg, _pos2, Color.White);
                if (StageSave.saveInfo.itemSlot2 != null)
                {
                    spriteBatch.DrawCentered(ConsumablesTextures.GetConsumableTexture(sinfo.itemSlot2), _pos2 + new Vector2(21), Color.White);
                }
                
            }
        }

        private bool IsScoreboardShowing() {
            for (int i = 0, c = Scenes.Sandbox.Self.hud.hudParts.Count; i < c; i++) {
                if (Scenes.Sandbox.Self.hud.hudParts[i] is Scoreboard)
                    return true;
            }
            return false;
        }

        public void Flip() {
            _firstSelected = !_firstSelected;
        }

    }
}
