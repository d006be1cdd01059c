// Written for the build: declared nowhere in the sources; only the members its callers use.
namespace Alsaren.Modules.CommentModule
{
    public interface ICommentManager
    {
    }
}
