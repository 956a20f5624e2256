/*
 * Final-battle princess that shows speech boxes beside her one at a time, queueing any text that
 * arrives while the slot is taken. Each box starts two ActionTimers: one sets the box
 * disappearing, and the other reopens the slot and pulls the next queued text.
 */
using System.Collections.Generic;
using MelneTia.Core.Utils;
using MelneTia.Engine.Core;
using MelneTia.Objects.Events;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.NPCs
{
    class PrincesaFinalBattle : Princesa
    {
        private Textbox _textbox;
        private List<string> _texts;
        private bool _canAddText = true;
        private Vector2 _textboxPosOffset = new Vector2(18, -55);

        public PrincesaFinalBattle( Vector2 position, int checkpointRelation ) :
            base(checkpointRelation)
        {
            Position = position;

            _texts = new List<string>();
        }

        /// <summary>
        /// Queued texts are later shown with the default timings. With 240 and 420, a box starts to
        /// disappear after 240, and the next one may appear 180 after that.
        /// </summary>
        public void AddTextbox(string text, int framesOnSceen = 240, int frameTillNextText = 420)
        {
            if (!_canAddText)
            {
                _texts.Add(text);
                return;
            }

            _canAddText = false;

            _textbox = new Textbox(text, "Left", false)
            {
                Position = Position + _textboxPosOffset,
                ignoreInput = true,
            };

            new ActionTimer(framesOnSceen, RemoveTextbox);
            new ActionTimer(frameTillNextText, SetTextboxAvaiability);

            Sandbox.Self.AddObject(_textbox);
        }

        public void RemoveTextbox()
        {
            _textbox.disappearing = true;
        }

        public void SetTextboxAvaiability()
        {
            _canAddText = true;
            ChooseNextText();
        }

        /// <summary>
        /// Texts leave the queue in arrival order. On an empty queue the slot simply stays open
        /// until the next AddTextbox call.
        /// </summary>
        private void ChooseNextText()
        {
            if (_texts.Count == 0)
                return;

            var text = _texts[0];
            _texts.RemoveAt(0);
            AddTextbox(text);
        }

        public override void Update(GameTime gameTime)
        {

            base.Update(gameTime);
        }
    }
}
