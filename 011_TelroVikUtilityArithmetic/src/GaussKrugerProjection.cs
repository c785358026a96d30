namespace TelroVik.Utility.Arithmetic
{
    /// <summary>
    /// Gauss-Kruger projection. The callers only construct it.
    /// </summary>
    public class GaussKrugerProjection
    {
    }
}
