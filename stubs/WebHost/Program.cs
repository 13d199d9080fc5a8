// Stand-in for IIS (Debian's xsp4 crashes on Mono 6.8): hosts an ASP.NET application folder
// (Global.asax, Web.config, bin/) with an HttpListener inside the ASP.NET application domain.
// usage: mono WebHost.exe --root <folder> --address 127.0.0.1 --port 8091
using System;
using System.IO;
using System.Threading;
using System.Web.Hosting;

namespace WebHost
{
  public static class Program
  {
    public static int Main(string[] args)
    {
      string root = ".", address = "127.0.0.1";
      int port = 8091;
      for (int i = 0; i < args.Length - 1; i++)
      {
        switch (args[i])
        {
          case "--root": root = args[++i]; break;
          case "--address": address = args[++i]; break;
          case "--port": port = int.Parse(args[++i]); break;
        }
      }
      root = Path.GetFullPath(root);

      // ASP.NET loads the host type inside the application's domain, whose probing path is bin/.
      string self = typeof(Program).Assembly.Location;
      string copy = Path.Combine(root, "bin", Path.GetFileName(self));
      if (!File.Exists(copy) || new FileInfo(copy).Length != new FileInfo(self).Length)
      {
        File.Copy(self, copy, true);
      }

      var host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", root);
      string prefix = $"http://{address}:{port}/";
      host.Start(prefix);
      Console.WriteLine($"Listening on {prefix}");
      Thread.Sleep(Timeout.Infinite);
      return 0;
    }
  }
}
