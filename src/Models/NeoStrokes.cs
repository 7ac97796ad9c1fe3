/*
 * Keeps an ordered list of strokes, with removal by uuid and a deep copy.
 */
using System.Collections.Generic;

namespace Agent.Models
{
    public class NeoStrokes : List<NeoStroke>
    {
        /// <summary>
        /// Removes only the first stroke whose uuid matches; no match leaves the list unchanged.
        /// </summary>
        public void Delete(string uuid)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].uuid == uuid)
                {
                    this.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Every stroke is cloned, so edits to the copy do not reach the original.
        /// </summary>
        public NeoStrokes clone()
        {
            NeoStrokes newStrokes = new NeoStrokes();

            for (int i = 0; i < Count; i++)
            {
                NeoStroke newStroke = this[i].clone();
                newStrokes.Add(newStroke);
            }

            return newStrokes;
        }
    }
}
