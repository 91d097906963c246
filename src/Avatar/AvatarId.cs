/*
 * Packs an avatar slot index and its flags into one 32-bit value: the top bit marks it allocated
 * and the low 16 bits hold the index.
 */
using System;

namespace Cyrotor.Mercury.Avatar {
    public struct AvatarId {
        public static class Masks {
            public const UInt32 Allocated = 0x80000000;
            public const UInt32 Shallow   = 0X40000000;
        }

        static internal AvatarId Unallocated = new AvatarId { mask = 0 };
    
        /// <summary>
        /// Int32.MinValue sets only the Allocated bit, and the index is cut to 16 bits, so 0x12345
        /// is stored as 0x2345.
        /// </summary>
        internal AvatarId(Int32 index) => this.mask = (UInt32)(Int32.MinValue | (index & 0xffff));

        public Int32 Index     => (Int32)this.mask & 0xffff;
        public Boolean Allocated => (this.mask & AvatarId.Masks.Allocated) != 0;
        public Boolean Shallow   => (this.mask & AvatarId.Masks.Shallow  ) != 0;

        internal void Free() => this.mask = 0;

        private UInt32 mask;
    }
}
