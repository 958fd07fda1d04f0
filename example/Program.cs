// Plays the COM caller's part: creates KFdRepfd as CreateObject would, then makes each call once.
using System;
using System.Runtime.InteropServices;
using KFdRepfdBD;

class Program
{
    /// <summary>
    /// Runs one call and prints its name with the result, joining an object[] result with commas; a
    /// COMException is printed with its message and swallowed so the remaining calls still run,
    /// while any other exception ends the program.
    /// </summary>
    static void Show(string call, Func<object> run)
    {
        try
        {
            object result = run();
            Console.WriteLine(call + ": " + (result is object[] ? string.Join(", ", (object[])result) : result));
        }
        catch (COMException ex)
        {
            Console.WriteLine(call + ": COMException " + ex.Message);
        }
    }

    /// <summary>
    /// Expects four arguments: app server host and port, then user and password for ProgramLogin;
    /// args[2] is also the user code for BuscarPathProgramaArreglo. With fewer arguments an
    /// IndexOutOfRangeException ends the run, since Show catches only COMException.
    /// </summary>
    static void Main(string[] args)
    {
        KFdRepfd client = new KFdRepfd();
        client.Set_Appserver(args[0], args[1]);
        // owner and parameters go by ref to several AS_ calls in turn, so each call sees whatever
        // OwnerData or Params the call before it left there.
        object output, owner = "owner";
        object parameters = "p1";
        string error;
        int count;
        // The lambda joins the returned code, the output items and the error text into one string
        // for Show to print.
        Show("ProgramLogin", () => client.ProgramLogin(new object[] { args[2], args[3] }, out output, out error) + " " + string.Join(", ", (object[])output) + error);
        Show("AsignaEmpresa", () => { client.AsignaEmpresa(new object[] { "EMP01" }); return "done"; });
        Show("EjecutarSQL", () => client.EjecutarSQL(new object[] { "select 1" }, out output, out error) + " " + string.Join(", ", (object[])output) + error);
        Show("Generic", () => client.Generic(new object[] { "a", 2 }, out output) + " " + string.Join(", ", (object[])output));
        Show("BuscarFechaServidor", () => client.BuscarFechaServidor());
        Show("ActualizarSalidas", () => { client.ActualizarSalidas("PRG01"); return "done"; });
        Show("BuscarPathProgramaArreglo", () => { client.BuscarPathProgramaArreglo(new object[] { "PRG01", "PRG02" }, "-x", "U", args[2], out output); return output; });
        Show("GenerarRMT", () => client.GenerarRMT(new object[] { "r1", "r2" }));
        // Only the type name of the returned value is printed, followed by the error count.
        Show("AS_ApplyUpdates", () => client.AS_ApplyUpdates("clientes", new byte[] { 1, 2, 3 }, 0, out count, ref owner).GetType().Name + " errors " + count);
        // The returned packet is cast to byte[] and shown as hyphen-separated hex pairs, followed
        // by the record count and the OwnerData the call left.
        Show("AS_GetRecords", () => BitConverter.ToString((byte[])client.AS_GetRecords("clientes", -1, out count, 0, "select * from clientes", ref parameters, ref owner)) + " recs " + count + " owner " + owner);
        Show("AS_GetProviderNames", () => client.AS_GetProviderNames());
        Show("AS_GetParams", () => client.AS_GetParams("clientes", ref owner));
        Show("AS_DataRequest", () => client.AS_DataRequest("clientes", new object[] { "d1", "d2" }));
        Show("AS_RowRequest", () => client.AS_RowRequest("clientes", "row1", 2, ref owner) + " owner " + owner);
        Show("AS_Execute", () => { client.AS_Execute("clientes", "update clientes", ref parameters, ref owner); return "owner " + owner; });
        // Releases the client's connection once every call has been made.
        client.Dispose();
    }
}
