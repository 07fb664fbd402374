// Does the COM program's part: Example.exe SERVER PORT USER [PASSWORD]
namespace Example
{
    using System;
    using KNmRepSSBD;

    /// <summary>
    /// Runs one login and, if it succeeds, one date request against the server named on the command
    /// line.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            KNmRepSS repositorio = new KNmRepSS();
            // args[0] is the server and args[1] the port as text; fewer than three arguments makes
            // the indexing below throw.
            repositorio.Set_Appserver(args[0], args[1]);
            object p_data_out;
            string p_txtError;
            // The fourth argument is the password; when it is missing, an empty password is sent.
            int resultado = repositorio.ProgramLogin(new object[] { args[2], args.Length > 3 ? args[3] : "" }, out p_data_out, out p_txtError);
            Console.WriteLine("ProgramLogin: " + resultado);
            // An array is printed comma-joined; any other value, null included, goes through
            // Convert.ToString.
            Console.WriteLine("p_data_out: " + (p_data_out is object[] ? string.Join(", ", (object[])p_data_out) : Convert.ToString(p_data_out)));
            Console.WriteLine("p_txtError: " + p_txtError);
            // The server date is only requested when the login result is 0.
            if (resultado == 0)
                Console.WriteLine("BuscarFechaServidor: " + repositorio.BuscarFechaServidor());
            repositorio.Dispose();
        }//Main
    }//Program
}
