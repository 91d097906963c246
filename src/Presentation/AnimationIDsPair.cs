/*
 * Pairs the animation IDs to start from with the IDs to reach. The single-ID constructor wraps
 * each value in a one-element array, so both forms share one layout.
 */
namespace Cyrotor.Mercury.Presentation
{
    public struct AnimationIDsPair
    {
        public int[] StartIDs;
        public int[] DestinationIDs;

        public AnimationIDsPair(int[] startIDs, int[] destinationIDs)
        {
            this.StartIDs = startIDs;
            this.DestinationIDs = destinationIDs;
        }

        public AnimationIDsPair(int startID, int destinationID)
            : this(new int[1]{ startID }, new int[1]{ destinationID })
        {
        }
    }
}
