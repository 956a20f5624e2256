/*
 * Pops out a panel showing collected energy halves and, while it is out, merges a pair into a full
 * energy cell. Show starts a 300-update countdown and rereads the saved piece count. Update then
 * slides the panel in, fades the pair out and writes the merge into the save and the hero. When
 * the countdown ends, Update drifts the panel back to its rest spot unless the game is paused.
 * Draw renders the halves from the same _pieces and _alpha that Update changes.
 */
using BmFont;
using MelneTia.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;
using MelneTia.Core;
using static MelneTia.Save;

namespace MelneTia.HUD
{
    class EnergyBox : HudPart
    {
        public int showCounter;
        private int _pieces;
        private bool _updateValue;
        private Texture2D _bgTex;
        private Texture2D _energyHalf;
        private int _tweenCounter;
        private float _alpha = 1.5f;
        public Vector2 position;
        public bool visible;

        public EnergyBox()
        {
            position = new Vector2(914f, 205f);
            showCounter = 0;
            _bgTex = Loader.LoadTexture("Hud/energybox", Loader.ContentGroup.LEVEL);
            _energyHalf = Loader.LoadTexture("Hud/energy_half", Loader.ContentGroup.LEVEL);
            visible = true;
        }
        public void Show()
        {
            showCounter = 300;
            _pieces = StageSave.saveInfo.energyPieces;
        }

        public override void Update()
        {
            // The constructor does not read the save, so the first Update fetches the piece count
            // once.
            if (!_updateValue)
            {
                _updateValue = true;
                _pieces = StageSave.saveInfo.energyPieces;
            }
            if (showCounter > 0)
            {
                if (_pieces >= 2)
                {
                    _alpha = _alpha.StepTowards(0, 0.025f);
                    // The merge happens only after the fade reaches 0: for example, 2 pieces and 3
                    // cells become 0 pieces and 4 cells, and energy and maxEnergy are both set to
                    // 4, which refills the bar.
                    if (_alpha <= 0)
                    {
                        _pieces = 0;
                        StageSave.saveInfo.energyPieces -= 2;
                        StageSave.saveInfo.fullEnergyCells++;
                        Sandbox.Self.hero.energy = Sandbox.Self.hero.maxEnergy = StageSave.saveInfo.fullEnergyCells;
                        _alpha = 1.5f;
                    }
                }
                else
                {
                    _alpha = 1.5f;
                }
                showCounter--;
                _tweenCounter = _tweenCounter.StepTowards(30, 1);
                // The change of 640 - 586 = 54 over a duration of 30 matches the counter cap of
                // 30.
                position.X = 635 - (int)Tween.BackEaseOut(_tweenCounter, 0, (640 - 586), 30);
            }
            else
            {
                _tweenCounter = 0;
                if (!Pause.isPaused)
                {
                    position = position.StepTowards(new Vector2(914, 205), 4f);
                    _alpha = 1.5f;
                }
            }
        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            if (!visible)
                return;
            spriteBatch.Draw(_bgTex, position, Color.White);
            if (_pieces >= 1)
            {
                spriteBatch.Draw(_energyHalf, position + new Vector2(12, 6), Color.White * _alpha);
            }
            if (_pieces >= 2)
            {
                spriteBatch.Draw(_energyHalf, position + new Vector2(26, 6), null, Color.White * _alpha, 0, Vector2.Zero, 1, SpriteEffects.FlipHorizontally, 0);
            }
        }
    }
}
