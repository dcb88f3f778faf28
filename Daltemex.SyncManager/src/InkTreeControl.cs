namespace Daltemex.SyncManager
{

}
