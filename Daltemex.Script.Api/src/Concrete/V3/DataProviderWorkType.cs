/*
 * Names four kinds of work: item, folder, application and FolderIsLatest; with no access modifier,
 * the enum is internal to its assembly.
 */
namespace Daltemex.Script.Api.Concrete.V3
{
    enum DataProviderWorkType
    {
        Item,
        Folder,
        Application,
        FolderIsLatest
    }
}
