namespace Scripts.Utils
{
    public static class Constant
    {
        // Base lottery cost; each skin bought adds 50.
        public static int SKIN_COST = 100;

        // Lottery weight of each skin type, in the order of skin_level.txt.
        public static int[] SKIN_PROBABILITY = { 60, 30, 10 };

        // Canvas scale from which the skin list's top offset stops at 250 (595.24 * 1.42 - 595.24).
        public static float SCALE_FACTOR = 1.42f;
    }
}
