/*
 * A growable free-list pool of AnimationInput values stored in one array, so callers hold plain
 * integer indices instead of references. Free slots are chained through PoolAllocationIndex, and
 * next holds the complement of the head slot's index. Allocate takes the head slot and doubles the
 * array once the chain runs out. Free resets a slot's animation state and pushes it back onto the
 * chain.
 */
using System;

namespace Cyrotor.Mercury.Animation
{
    public struct AnimationInputPool
    {
        /// <summary>
        /// Callers read and write slots in place by the index that Allocate returns.
        /// </summary>
        public AnimationInput[] Container;

        /// <summary>
        /// Holds the bitwise complement of the first free slot's index, so it is always negative.
        /// int.MinValue marks an empty chain.
        /// </summary>
        private int next;

        public AnimationInputPool(int capacity)
        {
            this.next = int.MinValue;
            this.Container = null;
            this.Grow(100);
        }

        /// <summary>
        /// Pops the head of the free chain. For example, after Grow(100) next is ~0 = -1, so index
        /// 0 is returned, next becomes slot 0's link ~1 = -2, and slot 0 stores its own index.
        /// </summary>
        public int Allocate()
        {
            if (this.next == int.MinValue)
            {
                int capacity = this.Container.Length * 2;
                this.Grow(capacity);
            }
            int index = ~this.next;
            ref AnimationInput allocated = ref this.Container[index];
            this.next = allocated.PoolAllocationIndex;
            allocated.PoolAllocationIndex = index;
            return index;
        }

        /// <summary>
        /// Returns a slot to the front of the chain after resetting its state. The freed slot
        /// becomes the next one Allocate hands out.
        /// </summary>
        public void Free(int index)
        {
            ref AnimationInput toFree = ref this.Container[index];
            toFree.AnimatorControllerIndex = -1;
            toFree.AnimatorControllerOverrideIndex = -1;
            toFree.Speed = 1f;
            Array.Clear(toFree.ParameterValues, 0, toFree.ParameterValues.Length);
            toFree.CurrentStateIndex = -1;
            toFree.CurrentStateTime = 0f;
            toFree.CurrentStateLoopCount = 0;
            toFree.CurrentStateDuration = 0f;
            toFree.CurrentDurationNextUpdateFrame = -1;
            toFree.TransitionTime = 0f;
            toFree.TransitionDuration = 0f;
            toFree.DestinationStateIndex = -1;
            toFree.DestinationStateTime = 0f;
            toFree.DestinationStateLoopCount = 0;
            toFree.DestinationStateDuration = 0f;
            toFree.DestinationDurationNextUpdateFrame = -1;
            toFree.PreviousFrameCurrentStateIndex = -1;
            toFree.PreviousFrameCurrentStateTime = 0f;
            toFree.PreviousFrameCurrentStateDuration = 0f;
            toFree.PreviousFrameDestinationStateIndex = -1;
            toFree.PreviousFrameDestinationStateTime = 0f;
            toFree.PreviousFrameDestinationStateDuration = 0f;
            toFree.PoolAllocationIndex = this.next;
            this.next = ~index;
        }

        /// <summary>
        /// Extends the array and links each new slot to the one after it. next then points at the
        /// first new slot.
        /// </summary>
        public void Grow(int capacity)
        {
            int oldCapacity = (this.Container != null) ? this.Container.Length : 0;
            Array.Resize<AnimationInput>(ref this.Container, capacity);
            for (int i = oldCapacity; i < capacity; i++)
            {
                ref AnimationInput newObject = ref this.Container[i];
                // A negative link marks the slot as free. An allocated slot holds its own
                // non-negative index.
                newObject.PoolAllocationIndex = ~(i + 1);
                newObject.AnimatorControllerIndex = -1;
                newObject.AnimatorControllerOverrideIndex = -1;
                newObject.CurrentStateIndex = -1;
                newObject.CurrentStateTime = 0f;
                newObject.CurrentStateLoopCount = 0;
                newObject.CurrentStateDuration = 0f;
                newObject.CurrentDurationNextUpdateFrame = -1;
                newObject.TransitionTime = 0f;
                newObject.TransitionDuration = 0f;
                newObject.DestinationStateIndex = -1;
                newObject.DestinationStateTime = 0f;
                newObject.DestinationStateLoopCount = 0;
                newObject.DestinationStateDuration = 0f;
                newObject.DestinationDurationNextUpdateFrame = -1;
                newObject.PreviousFrameCurrentStateIndex = -1;
                newObject.PreviousFrameCurrentStateTime = 0f;
                newObject.PreviousFrameCurrentStateDuration = 0f;
                newObject.PreviousFrameDestinationStateIndex = -1;
                newObject.PreviousFrameDestinationStateTime = 0f;
                newObject.PreviousFrameDestinationStateDuration = 0f;
            }
            // The last slot ends the chain.
            this.Container[capacity - 1].PoolAllocationIndex = int.MinValue;
            this.next = ~oldCapacity;
        }

        /// <summary>
        /// Copies the slots and the chain head, so the other pool hands out the same indices in the
        /// same order.
        /// </summary>
        public void CopyTo(ref AnimationInputPool other)
        {
            this.Container.CopyTo(ref other.Container, 0);
            other.next = this.next;
        }
    }
}
