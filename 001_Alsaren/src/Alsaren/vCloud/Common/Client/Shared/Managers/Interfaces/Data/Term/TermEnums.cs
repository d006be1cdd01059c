/*
 * Enums classifying terms: the level that owns one, the kind of item, and the kind of term.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Term
{
    public enum TermElementLevel
    {
        System,
        User,
        Server
    }
    public enum TermItemType
    {
        Description,
        Summary
    }

    public enum TermType
    {
        Category,
        Application,
        Item,
        UndefinedSummary
    }
}
