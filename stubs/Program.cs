// Entry point of the stand-ins for the outside services (see StubServer.cs).
// Not top-level statements: the test project references this and the app, which has its own Program.
namespace Stubs
{
    public class Program
    {
        public static void Main(string[] args) => StubServer.Create(args).Run();
    }
}
