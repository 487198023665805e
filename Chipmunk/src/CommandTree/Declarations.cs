namespace Chipmunk.CommandTree
{
    /// <summary>
    /// Holds constants used by command tree files.
    /// </summary>
    public struct Declarations
    {
        /// <summary>
        /// The schema of the command tree.
        /// </summary>
        public const string SchemaVersion = "http://www.product-site.example/commandtree.xsd";
    }
}
