namespace Alsaren.Infrastructure
{
    /// <summary>
    /// Resource path.
    /// </summary>
    public struct ResourcePath
    {
        /// <summary>
        /// Priority of loading resource.
        /// </summary>
        public ResourceDefPriorityEnum Priority { get; private set; }

        /// <summary>
        /// Absolute path of resources.
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// Chaining to this() zeroes the backing fields first, which lets the struct's
        /// auto-properties be assigned in this constructor.
        /// </summary>
        public ResourcePath(ResourceDefPriorityEnum priority, string path)
            : this()
        {
            Priority = priority;
            Path = path;
        }
    }

}
