// Stand-in for IIS (Debian's xsp4 crashes on Mono 6.8): the listener that hands each request to
// the ASP.NET runtime, and the worker request that carries it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace WebHost
{
  /// <summary>
  /// Lives in the ASP.NET application domain; a request that has not ended after the timeout is
  /// answered 503, one the runtime rejects at once 500.
  /// </summary>
  public class Host : MarshalByRefObject
  {
    private static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(100);
    private HttpListener _listener;

    public override object InitializeLifetimeService() => null;

    public void Start(string prefix)
    {
      _listener = new HttpListener();
      _listener.Prefixes.Add(prefix);
      _listener.Start();
      new Thread(() =>
      {
        while (_listener.IsListening)
        {
          HttpListenerContext context;
          try
          {
            context = _listener.GetContext();
          }
          catch (HttpListenerException)
          {
            break;
          }
          ThreadPool.QueueUserWorkItem(_ =>
          {
            var request = new ListenerWorkerRequest(context, RequestTimeout);
            try
            {
              HttpRuntime.ProcessRequest(request);
            }
            catch (Exception e)
            {
              Console.Error.WriteLine(e);
              request.Abort(500);
            }
          });
        }
      }) { IsBackground = true }.Start();
    }
  }

  public class ListenerWorkerRequest : HttpWorkerRequest
  {
    private readonly HttpListenerContext _context;
    private readonly string _path;
    private readonly MemoryStream _body = new MemoryStream();
    private readonly Timer _timeout;
    private EndOfSendNotification _endOfSend;
    private object _endOfSendData;
    private int _ended;

    public ListenerWorkerRequest(HttpListenerContext context, TimeSpan timeout)
    {
      _context = context;
      _path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
      _timeout = new Timer(_ => Abort(503), null, timeout, Timeout.InfiniteTimeSpan);
    }

    /// <summary>
    /// Ends the request with the status and no body, unless it has ended already.
    /// </summary>
    public void Abort(int statusCode)
    {
      if (Interlocked.Exchange(ref _ended, 1) != 0)
      {
        return;
      }
      _timeout.Dispose();
      Console.Error.WriteLine($"{_context.Request.HttpMethod} {_context.Request.RawUrl}: {statusCode}");
      try
      {
        _context.Response.StatusCode = statusCode;
        _context.Response.ContentLength64 = 0;
        _context.Response.Close();
      }
      catch (Exception e)
      {
        Console.Error.WriteLine(e);
      }
    }

    public override string GetUriPath() => _path;
    public override string GetQueryString() => _context.Request.Url.Query.TrimStart('?');
    public override string GetRawUrl() => _context.Request.RawUrl;
    public override string GetHttpVerbName() => _context.Request.HttpMethod;
    public override string GetHttpVersion() => "HTTP/" + _context.Request.ProtocolVersion;
    public override string GetRemoteAddress() => _context.Request.RemoteEndPoint.Address.ToString();
    public override int GetRemotePort() => _context.Request.RemoteEndPoint.Port;
    public override string GetLocalAddress() => _context.Request.LocalEndPoint.Address.ToString();
    public override int GetLocalPort() => _context.Request.LocalEndPoint.Port;
    public override string GetServerName() => _context.Request.Url.Host;
    /// <summary>
    /// The scheme is fixed to http in this stub, even for an https prefix; IIS reports https for
    /// secure requests.
    /// </summary>
    public override string GetProtocol() => "http";
    public override string GetAppPath() => HttpRuntime.AppDomainAppVirtualPath;
    public override string GetAppPathTranslated() => HttpRuntime.AppDomainAppPath;
    public override string GetFilePath() => _path;
    public override string GetFilePathTranslated() => MapPath(_path);
    /// <summary>
    /// Path info is always empty here and the file path is the whole URL path. IIS instead splits
    /// the segments after a mapped file off into path info.
    /// </summary>
    public override string GetPathInfo() => "";

    public override string MapPath(string virtualPath)
    {
      string app = HttpRuntime.AppDomainAppVirtualPath.TrimEnd('/');
      string relative = virtualPath.StartsWith(app, StringComparison.Ordinal) ? virtualPath.Substring(app.Length) : virtualPath;
      return Path.Combine(HttpRuntime.AppDomainAppPath, relative.TrimStart('/').Replace('/', Path.DirectorySeparatorChar));
    }

    public override string GetKnownRequestHeader(int index) => _context.Request.Headers[GetKnownRequestHeaderName(index)];
    public override string GetUnknownRequestHeader(string name) => _context.Request.Headers[name];

    public override string[][] GetUnknownRequestHeaders()
    {
      var headers = new List<string[]>();
      foreach (string name in _context.Request.Headers.AllKeys)
      {
        if (GetKnownRequestHeaderIndex(name) < 0)
        {
          headers.Add(new[] { name, _context.Request.Headers[name] });
        }
      }
      return headers.ToArray();
    }

    public override byte[] GetPreloadedEntityBody() => null;
    public override bool IsEntireEntityBodyIsPreloaded() => false;
    public override int ReadEntityBody(byte[] buffer, int size) => _context.Request.InputStream.Read(buffer, 0, size);
    public override int ReadEntityBody(byte[] buffer, int offset, int size) => _context.Request.InputStream.Read(buffer, offset, size);

    public override void SendStatus(int statusCode, string statusDescription)
    {
      if (_ended == 0)
      {
        _context.Response.StatusCode = statusCode;
        _context.Response.StatusDescription = statusDescription;
        if (statusDescription != null && statusDescription.Any(c => c > 127))
        {
          // Mono writes the status line in the response's encoding (UTF-8 by default); HTTP clients read a
          // reason phrase as Latin-1, as IIS sends it.
          _context.Response.ContentEncoding = Encoding.GetEncoding(28591);
        }
      }
    }

    public override void SendKnownResponseHeader(int index, string value)
    {
      switch (index)
      {
        case HeaderContentLength:
        case HeaderTransferEncoding:
          // The body is buffered and sent whole at the end.
          return;
        case HeaderContentType:
          if (_ended == 0)
          {
            _context.Response.ContentType = value;
          }
          return;
        default:
          SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
          return;
      }
    }

    public override void SendUnknownResponseHeader(string name, string value)
    {
      if (_ended == 0)
      {
        _context.Response.Headers[name] = value;
      }
    }

    public override void SendResponseFromMemory(byte[] data, int length) => _body.Write(data, 0, length);

    public override void SendResponseFromFile(string filename, long offset, long length)
    {
      using (var file = File.OpenRead(filename))
      {
        file.Seek(offset, SeekOrigin.Begin);
        var buffer = new byte[length];
        _body.Write(buffer, 0, file.Read(buffer, 0, buffer.Length));
      }
    }

    /// <summary>
    /// Sending a file by handle throws in this stub, where IIS sends the file.
    /// </summary>
    public override void SendResponseFromFile(IntPtr handle, long offset, long length) => throw new NotSupportedException();
    /// <summary>
    /// Flushing does nothing here: the whole response stays in memory until EndOfRequest. IIS sends
    /// flushed output to the client at once.
    /// </summary>
    public override void FlushResponse(bool finalFlush) { }
    public override void CloseConnection() { }

    public override void SetEndOfSendNotification(EndOfSendNotification callback, object extraData)
    {
      _endOfSend = callback;
      _endOfSendData = extraData;
    }

    public override void EndOfRequest()
    {
      if (Interlocked.Exchange(ref _ended, 1) == 0)
      {
        _timeout.Dispose();
        try
        {
          _context.Response.ContentLength64 = _body.Length;
          _context.Response.OutputStream.Write(_body.GetBuffer(), 0, (int)_body.Length);
          _context.Response.Close();
        }
        catch (Exception e)
        {
          Console.Error.WriteLine(e);
        }
      }
      _endOfSend?.Invoke(this, _endOfSendData);
    }
  }
}
