// Does the COM caller's part: dotnet run --project example -- <host:port> <service> <user> <password>
using System;
using KCoRencuBD;

KCoRencu server = new KCoRencu();
server.Set_Appserver(args[0], args[1]);
int rc = server.ProgramLogin(new object[] { args[2], args[3] }, out object dataOut, out string error);
Console.WriteLine("ProgramLogin: " + rc + " [" + string.Join(", ", dataOut as object[] ?? new[] { dataOut }) + "] " + error);
if (rc == 1)
{
    server.Dispose();
    return 1;
}
Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
server.Dispose();
return 0;
