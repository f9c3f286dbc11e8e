namespace LineWars.Utils
{
    /// <summary>
    /// Common base of the generic pools.
    /// </summary>
    public abstract class Pool
    {
        public int Size { get; protected set; }
    }
}
