// Stand-in for the application server: a plain ServiceHost that serves IKCoRencuWCF over
// net.tcp so that KCoRencu's jobs run end to end. Every reply is computed from the request; it runs
// no SQL and keeps provider data in memory per session. Run under Mono:
//   mono KCoRencuServer.exe [port] [service]
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using KCoRencuBD.ServiceReference;

namespace KCoRencuServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class AppServer : IKCoRencuWCF
    {
        private static int sessions;
        private bool loggedIn;
        private readonly Dictionary<string, object> store = new Dictionary<string, object>();
        private string salidas, empresa, command;
        private object[] rmt;

        private static string Show(object value)
        {
            if (value is object[] items)
                return "[" + string.Join(", ", items.Select(Show)) + "]";
            return value is string ? "\"" + value + "\"" : value == null ? "null" : value.ToString();
        }

        // Prints the call and refuses it when the session has not logged in.
        private void Call(string line)
        {
            Console.WriteLine(line);
            if (!loggedIn)
                throw new FaultException("The session is not logged in");
        }

        private object Stored(string call, string providerName)
        {
            Call(call);
            if (!store.ContainsKey(providerName))
                throw new FaultException("Unknown provider " + providerName);
            return store[providerName];
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin " + Show(pDataIN));
            string user = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            string password = pDataIN != null && pDataIN.Length > 1 ? Convert.ToString(pDataIN[1]) : "";
            pDataOUT = new object[0];
            pStError = user == "" ? "Login refused: the user is missing"
                : password == "" ? "Login refused: the password is missing" : "";
            if (pStError != "")
                return 1;
            loggedIn = true;
            pDataOUT = new object[] { user, Interlocked.Increment(ref sessions) };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic " + Show(pDataIN));
            pDataOUT = pDataIN.ToArray();
            return pDataOUT.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas " + Show(pStCodProg));
            salidas = pStCodProg;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo " + Show(pArrPrograma) + " " + Show(pStParams));
            pDataOUT = pArrPrograma.Select(code => (object)(pStParams + "/" + code)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT " + Show(pDataIN));
            rmt = pDataIN;
            return rmt.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa " + Show(pDataIN));
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL " + Show(pDataIN));
            pDataOUT = new object[0];
            pStError = "";
            if (Convert.ToString(pDataIN[0]) == "")
            {
                pStError = "The statement is empty";
                return 1;
            }
            pDataOUT = pDataIN.ToArray();
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates " + Show(ProviderName) + " " + Show(Delta));
            store[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            object data = Stored("AS_GetRecords " + Show(ProviderName) + " " + Show(CommandText) + " " + Show(Params), ProviderName);
            RecsOut = 1;
            return data;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Stored("AS_DataRequest " + Show(ProviderName) + " " + Show(Data), ProviderName);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            return store.Keys.Cast<object>().ToArray();
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Stored("AS_GetParams " + Show(ProviderName) + " " + Show(OwnerData), ProviderName);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Stored("AS_RowRequest " + Show(ProviderName) + " " + Show(Row), ProviderName);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Stored("AS_Execute " + Show(ProviderName) + " " + Show(CommandText), ProviderName);
            command = CommandText;
        }
    }

    // Mono ignores [ServiceKnownType] on synchronous operations, so object[] is added here.
    public class KnownArrays : DataContractSerializerOperationBehavior
    {
        public KnownArrays(OperationDescription operation) : base(operation) { }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, new List<Type>(knownTypes) { typeof(object[]) });
        }
    }

    // Mono sends no usable reply for a thrown FaultException; this builds one from its message.
    public class FaultReplies : IErrorHandler, IServiceBehavior
    {
        public bool HandleError(Exception error) { return true; }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            fault = Message.CreateMessage(version, MessageFault.CreateFault(new FaultCode("Sender"), error.Message), null);
            fault.Headers.RelatesTo = OperationContext.Current.IncomingMessageHeaders.MessageId;
        }

        public void AddBindingParameters(ServiceDescription description, ServiceHostBase host, System.Collections.ObjectModel.Collection<ServiceEndpoint> endpoints, BindingParameterCollection parameters) { }

        public void ApplyDispatchBehavior(ServiceDescription description, ServiceHostBase host)
        {
            foreach (ChannelDispatcher dispatcher in host.ChannelDispatchers)
                dispatcher.ErrorHandlers.Add(this);
        }

        public void Validate(ServiceDescription description, ServiceHostBase host) { }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            string address = "net.tcp://localhost:" + (args.Length > 0 ? args[0] : "8808") + "/" + (args.Length > 1 ? args[1] : "KCoRencuWCF");
            ServiceHost host = new ServiceHost(typeof(AppServer));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKCoRencuWCF), new NetTcpBinding(SecurityMode.None), address);
            foreach (OperationDescription operation in endpoint.Contract.Operations)
            {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownArrays(operation));
            }
            host.Description.Behaviors.Add(new FaultReplies());
            host.Open();
            Console.WriteLine("Listening on " + address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
