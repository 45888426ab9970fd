// Stand-in for the application server that KNmRdegaBD.KNmRdega talks to; the real server can't be
// had. It hosts the gateway contract from src/ over net.tcp on 127.0.0.1, one instance a session,
// and computes every answer from the call's input and the session's state. Mono's net.tcp host
// closes its listener when an operation throws, so no operation here throws: errors go back
// through the contract's return codes and error texts.
namespace GatewayServer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.Threading;
    using System.Xml;
    using KactusDiscovery;
    using KNmRdegaBD.ServiceReference;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class GatewayService : IGatewayService
    {
        private readonly Dictionary<string, List<object>> rows = new Dictionary<string, List<object>>();
        private string user = "";
        private string company = "";

        private static string Item(object[] data, int index)
        {
            return data != null && data.Length > index ? Convert.ToString(data[index]) : "";
        }

        private List<object> Rows(string provider)
        {
            List<object> list;
            if (!rows.TryGetValue(provider ?? "", out list))
            {
                rows[provider ?? ""] = list = new List<object>();
            }
            return list;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[0];
            if (Item(pDataIN, 0) == "" || Item(pDataIN, 1) == "")
            {
                pStError = "user and password are required";
                return 1;
            }
            user = Item(pDataIN, 0);
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            company = Item(pDataIN, 0);
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = pDataIN ?? new object[0];
            return pDataOUT.Length;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Console.WriteLine("ActualizarSalidas " + pStCodProg + " " + user);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = (pArrPrograma ?? new object[0])
                .Select(program => (object)(pStTipUsua + "/" + pStCodUsua + "/" + program + "?" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return pDataIN == null ? 0 : pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string statement = Item(pDataIN, 0);
            pDataOUT = new object[0];
            if (statement == "")
            {
                pStError = "empty statement";
                return 1;
            }
            pDataOUT = new object[] { statement, user, company };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Rows(ProviderName).AddRange(Delta as object[] ?? new[] { Delta });
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            List<object> list = Rows(ProviderName);
            object[] records = (Count < 0 ? list : list.Take(Count)).ToArray();
            RecsOut = records.Length;
            return records;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return (Data ?? new object[0]).Concat(Rows(ProviderName)).ToArray();
        }

        public object AS_GetProviderNames()
        {
            return string.Join(",", rows.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return new object[] { ProviderName, Rows(ProviderName).Count };
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Rows(ProviderName).IndexOf(Row);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Params = CommandText;
        }
    }

    /// <summary>
    /// Mono's WCF ignores [ServiceKnownType] on synchronous operations, so this serializer names
    /// object[] as a known type itself.
    /// </summary>
    public class ArrayKnownSerializer : DataContractSerializerOperationBehavior
    {
        public ArrayKnownSerializer(OperationDescription operation) : base(operation)
        {
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return new DataContractSerializer(type, name, ns, knownTypes.Concat(new[] { typeof(object[]) }));
        }

        public override XmlObjectSerializer CreateSerializer(Type type, XmlDictionaryString name, XmlDictionaryString ns, IList<Type> knownTypes)
        {
            return new DataContractSerializer(type, name, ns, knownTypes.Concat(new[] { typeof(object[]) }));
        }
    }

    /// <summary>
    /// Mono's net.tcp listener keeps its accepted channels in a list and, when a connection comes
    /// in, reads the remote address of each; a channel whose socket is closing throws there, and the
    /// new connection is dropped unanswered. The list serves nothing else, so it is kept empty.
    /// </summary>
    public class NoAcceptedChannels : SynchronizedCollection<IDuplexSessionChannel>
    {
        protected override void InsertItem(int index, IDuplexSessionChannel item)
        {
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            string address = "net.tcp://127.0.0.1:" + args[0] + "/" + ServiceWrapper<IGatewayService>.ServicePath;
            var host = new ServiceHost(typeof(GatewayService));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IGatewayService), new NetTcpBinding(SecurityMode.None), address);
            foreach (OperationDescription operation in endpoint.Contract.Operations)
            {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new ArrayKnownSerializer(operation));
            }
            host.Open();
            object listener = host.ChannelDispatchers[0].Listener;
            listener = listener.GetType().GetField("inner_listener", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(listener);
            listener.GetType().GetField("accepted_channels", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(listener, new NoAcceptedChannels());
            Console.WriteLine("listening on " + address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
