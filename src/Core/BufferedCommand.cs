/*
 * Keeps a sliding window of per-update key samples for one command, so a press still registers for
 * several updates after it happens.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelneTia.Core
{
    public class BufferedCommand
    {
        private KeyAction.Command _command;
        private int _bufferDuration;
        private Queue<bool> _pressedBuffer;

        public BufferedCommand(KeyAction.Command command, int bufferDuration)
        {
            _command = command;
            _bufferDuration = bufferDuration;
            _pressedBuffer = new Queue<bool>(bufferDuration);
        }
        
        /// <summary>
        /// With bufferDuration 3, one sampled press is reported by CommandPressed for 3 updates.
        /// bufferDuration must be at least 1, or the loop dequeues from an empty queue, which
        /// throws.
        /// </summary>
        public void Update()
        {
            while (_pressedBuffer.Count >= _bufferDuration)
            {
                _pressedBuffer.Dequeue();
            }

            _pressedBuffer.Enqueue(Controller.KeyPressed(_command));
        }

        public void Clear()
        {
            _pressedBuffer.Clear();
        }

        public bool CommandPressed()
        {
            return _pressedBuffer.Contains(true);
        }
    }
}
