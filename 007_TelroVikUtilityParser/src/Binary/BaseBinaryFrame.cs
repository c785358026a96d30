/*
 * Defines two internal pairs of byte constants, h0/h1 in Header and t0/t1 in Tail, visible only
 * within this assembly.
 */
namespace TelroVik.Utility.Parser.Binary
{
    internal static class Header
    {
        public const byte h0 = 0xE0;
        public const byte h1 = 0xE2;
    }

    internal static class Tail
    {
        public const byte t0 = 0xF0;
        public const byte t1 = 0xF3;
    }
}
