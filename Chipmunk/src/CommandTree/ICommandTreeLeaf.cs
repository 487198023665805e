namespace Chipmunk.Interfaces
{
    /// <summary>
    /// An item of the command tree which holds no other items.
    /// </summary>
    public interface ICommandTreeLeaf : ICommandTreeComponent
    {
    }
}
