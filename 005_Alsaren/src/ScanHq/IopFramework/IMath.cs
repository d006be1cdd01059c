namespace Alsaren.ScanHq.IopFramework
{
    /// <summary>
    /// Element arithmetic for a numeric type, so generic vectors can compute on their items.
    /// </summary>
    public interface IMath<T>
    {
        T Add(T left, T right);
        T Subtract(T left, T right);
        T Multiply(T left, T right);
        T Divide(T left, T right);
        T Sqr(T left);
        T Max(T left, T right);
        T Min(T left, T right);
        T Exp(T left);
        T Sqrt(T left);
        T Abs(T left);
    }
}
