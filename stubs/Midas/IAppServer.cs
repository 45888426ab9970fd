// Stand-in for the client's data-provider interface Midas.IAppServer, which comes from the
// client's type library and is served by no package registry. It declares only the seven
// AS_* members, in the form KNmRdegaBD.KNmRdega implements them.
namespace Midas
{
    using System;

    public interface IAppServer
    {
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);

        object AS_GetRecords(string ProviderName, Int32 Count, out Int32 RecsOut, Int32 Options, string CommandText, ref object Params, ref object OwnerData);

        object AS_DataRequest(string ProviderName, object Data);

        object AS_GetProviderNames();

        object AS_GetParams(string ProviderName, ref object OwnerData);

        object AS_RowRequest(string ProviderName, object Row, Int32 RequestType, ref object OwnerData);

        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
    }
}
