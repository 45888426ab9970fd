// Does a desktop client's part: connects to the gateway at host and port, logs in, calls each
// member once on simple input and prints what comes back.
// Usage: dotnet run --project example -- HOST PORT USER PASSWORD
using System;
using System.Linq;
using KNmRdegaBD;

// Renders results for printing: an object[] becomes a bracketed, comma-separated list with each
// item rendered the same way, so nested arrays nest their brackets, e.g. { "a", 2 } prints as "[a,
// 2]"; any other value goes through Convert.ToString.
static string Show(object value) =>
    value is object[] items ? "[" + string.Join(", ", items.Select(Show)) + "]" : Convert.ToString(value);

// The using declaration disposes the client when the program ends, including on the early return
// below.
using var server = new KNmRdega();
server.Set_Appserver(args[0], args[1]);
// The password is optional: with only three arguments, an empty string is sent in its place. Every
// later call depends on this login, so a nonzero code ends the program with exit code 1.
int code = server.ProgramLogin(new object[] { args[2], args.Length > 3 ? args[3] : "" }, out object dataOut, out string error);
Console.WriteLine($"ProgramLogin: {code} {Show(dataOut)} {error}");
if (code != 0)
{
    return 1;
}

server.AsignaEmpresa(new object[] { "EMP01" });
Console.WriteLine($"BuscarFechaServidor: {server.BuscarFechaServidor():O}");
code = server.Generic(new object[] { "a", 2 }, out object generic);
Console.WriteLine($"Generic: {code} {Show(generic)}");
server.ActualizarSalidas("PRG01");
Console.WriteLine("ActualizarSalidas: sent PRG01");
server.BuscarPathProgramaArreglo(new object[] { "PRG01", "PRG02" }, "x=1", "ADM", args[2], out object paths);
Console.WriteLine($"BuscarPathProgramaArreglo: {Show(paths)}");
Console.WriteLine($"GenerarRMT: {server.GenerarRMT(new object[] { "r1", "r2", "r3" })}");
code = server.EjecutarSQL(new object[] { "SELECT 1" }, out object sql, out error);
Console.WriteLine($"EjecutarSQL: {code} {Show(sql)} {error}");

// owner and parameters go to the AS_* calls by ref and may be replaced by them; parameters is
// printed after AS_Execute to show what came back.
object owner = "", parameters = DBNull.Value;
object applied = server.AS_ApplyUpdates("EMPLEADOS", new object[] { "ana", "luis" }, 0, out int errors, ref owner);
Console.WriteLine($"AS_ApplyUpdates: {applied.GetType().Name}, {errors} errors");
object records = server.AS_GetRecords("EMPLEADOS", -1, out int recsOut, 0, null, ref parameters, ref owner);
Console.WriteLine($"AS_GetRecords: {Show(records)} ({recsOut})");
Console.WriteLine($"AS_GetProviderNames: {Show(server.AS_GetProviderNames())}");
Console.WriteLine($"AS_GetParams: {Show(server.AS_GetParams("EMPLEADOS", ref owner))}");
Console.WriteLine($"AS_RowRequest: {Show(server.AS_RowRequest("EMPLEADOS", "luis", 0, ref owner))}");
Console.WriteLine($"AS_DataRequest: {Show(server.AS_DataRequest("EMPLEADOS", DBNull.Value))}");
server.AS_Execute("EMPLEADOS", "DELETE FROM EMPLEADOS", ref parameters, ref owner);
Console.WriteLine($"AS_Execute: {Show(parameters)}");
return 0;
