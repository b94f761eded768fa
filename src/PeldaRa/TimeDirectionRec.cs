/*
 * Holds an integer time paired with a one-byte direction as a mutable value type.
 */
using Jil;

namespace PeldaRa
{
    public struct TimeDirectionRec {
        public int Time;
        public byte Direction;
    }
}
