
namespace Cyrotor.Mercury.UI.Helpers
{
    /// <summary>
    /// Utilities function to handle cheat inputs and cheats value get 
    /// </summary>
    public static class CheatUtils
    {
        /// <summary>
        /// Calculate cheat amount of an increment depending of Shift or Ctrl state
        /// </summary>
        /// <param name="increment">amount to increment</param>
        /// <param name="boostedIncrementMultiplier">Amount to multiply</param>
        /// <param name="zeroIfNegative">return 0 if amount is negative</param>
        /// <returns></returns>
        public static float GetCheatAmount (float increment, float boostedIncrementMultiplier, bool zeroIfNegative = false)
        {
            // With no modifier held the increment is returned unchanged, so 5 with multiplier 10
            // gives 5, Shift gives 50, Ctrl gives -5 and Shift+Ctrl gives -50.
            float result = increment;
            // If Shift is pressed, we boost the cheat by multiplying it by a parametrized amount.
            if (InputUtils.IsShiftPressed ())
            {
                // Shift is applied before Ctrl so that both together yield a boosted negative
                // amount.
                result *= boostedIncrementMultiplier;
            }

            // When pressing Ctrl, we use a negative amount of the actual amount in input.
            if (InputUtils.IsCtrlPressed ())
            {
                // With zeroIfNegative set, Ctrl always yields 0 whether or not Shift is held, so
                // callers can forbid decrements.
                result = zeroIfNegative ? 0 : -result;
            }
            return result;
        }
        /// <summary>
        /// Calculate cheat amount of a value depending of Shift or Ctrl state
        /// </summary>
        /// <param name="normalValue">Base value</param>
        /// <param name="minValue">Value if Ctrl </param>
        /// <param name="maxValue">Value if Shift</param>
        /// <returns></returns>
        public static float GetCheatAmount (float normalValue, float minValue, float maxValue)
        {
            // Shift wins over Ctrl alone: Shift+Ctrl returns minValue and Shift alone returns
            // maxValue without any clamping.
            if (InputUtils.IsShiftPressed ())
            {
                if (InputUtils.IsCtrlPressed ())
                {
                    return minValue;
                }
                else
                {
                    return maxValue;
                }

            }
            else if (InputUtils.IsCtrlPressed ())
            {
                // Ctrl alone negates the base value but never goes below minValue: normal 5 with
                // min -3 gives -3, with min -10 gives -5.
                if (minValue > -normalValue)
                {
                    return minValue;
                }
                return -normalValue;
            }

            // No modifier held returns the base value untouched.
            return normalValue;
        }
        /// <summary>
        /// Calculate cheat amount of the unit increment (1, boosted by 10) depending of Shift or
        /// Ctrl state
        /// </summary>
        public static int GetCheatAmount ()
        {
            return GetCheatAmount (1, 10);
        }

        /// <summary>
        /// Calculate cheat amount of an increment depending of Shift or Ctrl state
        /// </summary>
        /// <param name="increment">amount to increment</param>
        /// <param name="boostedIncrement">Amount to add</param>
        /// <param name="zeroIfNegative">return 0 if amount is negative</param>
        /// <returns></returns>
        public static int GetCheatAmount (int increment, int boostedIncrement, bool zeroIfNegative = false)
        {
            // The result goes through float and is truncated toward zero by the cast, so the
            // multiplier acts on the float value before truncation.
            return (int)GetCheatAmount ((float)increment, (float)boostedIncrement, zeroIfNegative);
        }

        /// <summary>
        /// Calculate cheat amount of a value depending of Shift or Ctrl state
        /// </summary>
        /// <param name="normalValue">Base value</param>
        /// <param name="minValue">Value if Ctrl </param>
        /// <param name="maxValue">Value if Shift</param>
        /// <returns></returns>
        public static int GetCheatAmount (int normalValue, int minValue, int maxValue)
        {
            // Truncation by the cast means results are always whole, as the float path only
            // returns one of its inputs or a negation.
            return (int)GetCheatAmount ((float)normalValue, (float)minValue, (float)maxValue);
        }

        /// <summary>
        /// Calculate cheat amount of an increment depending of Shift or Ctrl state
        /// </summary>
        /// <param name="normalValue">amount to increment</param>
        /// <param name="boostValue">Amount to multiply</param>
        /// <param name="zeroIfNegative">return 0 if amount is negative</param>
        /// <returns></returns>
        public static FixedPoint GetCheatAmount (FixedPoint normalValue, FixedPoint boostValue, bool zeroIfNegative = false)
        {
            // The value makes a round trip through float, so FixedPoint precision beyond float's
            // is not kept.
            return (FixedPoint)GetCheatAmount ((float)normalValue, (float)boostValue, zeroIfNegative);
        }

        /// <summary>
        /// Calculate cheat amount of a value depending of Shift or Ctrl state
        /// </summary>
        /// <param name="normalValue">Base value</param>
        /// <param name="minValue">Value if Ctrl </param>
        /// <param name="maxValue">Value if Shift</param>
        /// <returns></returns>
        public static FixedPoint GetCheatAmount (FixedPoint normalValue, FixedPoint minValue, FixedPoint maxValue)
        {
            // The extra int cast drops any fractional part, so a FixedPoint of 2.7 comes back as 2
            // and -2.7 as -2.
            return (FixedPoint)(int)GetCheatAmount ((float)normalValue, (float)minValue, (float)maxValue);
        }
    }
}
