/*
 * Stores, for one character, which LED segments are lit, as a BitArray. It can be built from a
 * bool array or from an int array in which any nonzero value means lit. The indexer reads and
 * writes single segments, and SegmentCount reports how many bits were supplied.
 */
namespace Chipmunk.Windows.Forms
{
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// An instance that represents which segments of the LED are illuminated 
    /// for a specific character.
    /// </summary>
    public class LedCharacterSegments
    {
        /// <summary>
        /// The length is fixed by the array given to the constructor; it is not padded to any
        /// segment count.
        /// </summary>
        private BitArray _segmentValues;
        private char _character;

        public LedCharacterSegments(char ch, bool[] values)
        {
            _character = ch;
            // The BitArray copies the bool values one for one, so later changes to the caller's
            // array do not affect this instance.
            _segmentValues = new BitArray(values);
        }

        public LedCharacterSegments(char ch, int[] values)
        {
            _character = ch;
            bool[] flagArray = new bool[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                // Any nonzero value, positive or negative, counts as lit. For example, {1, 0, -1}
                // becomes {true, false, true}.
                flagArray[i] = (values[i] > 0) || (values[i] < 0);
            }
            _segmentValues = new BitArray(flagArray);
        }

        public char Character
        {
            get
            {
                return _character;
            }
        }

        /// <summary>
        /// IndexerName makes the indexer appear as a property called Element instead of Item to
        /// other .NET languages and to reflection.
        /// </summary>
        [IndexerName("Element")]
        public bool this[int bitPosition]
        {
            get
            {
                // Accepts positions 0 to 18 inclusive, whatever SegmentCount is.
                if ((bitPosition < 0) || (bitPosition >= 19))
                {
                    throw new IndexOutOfRangeException();
                }
                return _segmentValues[bitPosition];
            }
            set
            {
                if ((bitPosition < 0) || (bitPosition >= 19))
                {
                    throw new IndexOutOfRangeException();
                }
                _segmentValues[bitPosition] = value;
            }
        }

        public int SegmentCount
        {
            // Equals the length of the array passed to the constructor, not the indexer's upper
            // bound of 19.
            get
            {
                return _segmentValues.Length;
            }
        }
    }
}
