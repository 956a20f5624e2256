/*
 * Pops out a panel showing collected heart halves and, while it is out, merges a pair into a full
 * heart. Show starts a 300-update countdown and rereads the saved count. Update slides the panel
 * in, fades the pair out, then writes the merge into the save and the hero. Once the countdown
 * ends, Update eases the panel back to its rest spot unless Sandbox reports a pause. Draw uses the
 * _pieces and _alpha that Update maintains.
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
    class HeartBox : HudPart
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

        public HeartBox()
        {
            position = new Vector2(855f, 205f);
            showCounter = 0;
            _bgTex = Loader.LoadTexture("Hud/heartbox", Loader.ContentGroup.LEVEL);
            _energyHalf = Loader.LoadTexture("Hud/heart_half", Loader.ContentGroup.LEVEL);
            visible = true;
        }
        public void Show()
        {
            showCounter = 300;
            _pieces = StageSave.saveInfo.heartPieces;
        }

        public override void Update()
        {
            // The first Update pulls the count from the save, since the constructor never reads
            // it.
            if (!_updateValue)
            {
                _updateValue = true;
                _pieces = StageSave.saveInfo.heartPieces;
            }
            if (showCounter > 0)
            {
                if (_pieces >= 2)
                {
                    _alpha = _alpha.StepTowards(0, 0.025f);
                    if (_alpha <= 0)
                    {
                        _pieces = 0;
                        StageSave.saveInfo.heartPieces -= 2;
                        StageSave.saveInfo.fullHearts++;
                        // Each full heart is four HP quarters: 3 hearts become 4, so currentHP and
                        // maxHP are both set to 16, a full refill.
                        Sandbox.Self.hero.currentHP = Sandbox.Self.hero.maxHP = (StageSave.saveInfo.fullHearts)*4;
                        _alpha = 1.5f;
                    }
                }
                else
                {
                    _alpha = 1.5f;
                }
                showCounter--;
                _tweenCounter = _tweenCounter.StepTowards(30, 1);
                // This is the same slide as the energy box: a change of 54 over 30 ticks,
                // subtracted from 635.
                position.X = 635 - (int)Tween.BackEaseOut(_tweenCounter, 0, (640 - 586), 30);
            }
            else
            {
                _tweenCounter = 0;
                if (!Sandbox.Self.paused)
                {
                    position = position.StepTowards(new Vector2(855, 205), 4f);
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
                spriteBatch.Draw(_energyHalf, position + new Vector2(9, 4), Color.White * _alpha);
            }
            if (_pieces >= 2)
            {
                // The single half texture is mirrored to form the right half.
                spriteBatch.Draw(_energyHalf, position + new Vector2(25, 4), null, Color.White * _alpha, 0, Vector2.Zero, 1, SpriteEffects.FlipHorizontally, 0);
            }
        }
    }
}
