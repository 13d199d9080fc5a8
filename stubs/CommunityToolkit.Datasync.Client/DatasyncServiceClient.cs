// Stand-in for CommunityToolkit.Datasync.Client (not served here) with only the members the app calls:
// an online table read whose Where clauses go to the service as an OData $filter.
using System.Globalization;
using System.Linq.Expressions;
using Newtonsoft.Json.Linq;

namespace CommunityToolkit.Datasync.Client
{
    public interface IDatasyncQueryable<TEntity> where TEntity : class
    {
        IDatasyncQueryable<TEntity> Where(Expression<Func<TEntity, bool>> predicate);

        Task<List<TEntity>> ToListAsync(CancellationToken cancellationToken = default);
    }

    public class DatasyncServiceClient<TEntity> : IDatasyncQueryable<TEntity> where TEntity : class
    {
        private readonly Uri _endpoint;
        private readonly HttpClient _client;
        private readonly string _filter;

        public DatasyncServiceClient(Uri endpoint, HttpClient client)
            : this(endpoint, client, null)
        {
        }

        private DatasyncServiceClient(Uri endpoint, HttpClient client, string filter)
        {
            _endpoint = endpoint;
            _client = client;
            _filter = filter;
        }

        public IDatasyncQueryable<TEntity> Where(Expression<Func<TEntity, bool>> predicate)
        {
            string filter = new FilterWriter(predicate.Parameters[0]).Write(predicate.Body);
            return new DatasyncServiceClient<TEntity>(_endpoint, _client, _filter == null ? filter : $"({_filter} and {filter})");
        }

        /// <summary>
        /// One GET for all matching rows; a 4xx/5xx answer throws <see cref="HttpRequestException"/>.
        /// </summary>
        public async Task<List<TEntity>> ToListAsync(CancellationToken cancellationToken = default)
        {
            // This stub sends one request and reads only the rows in that answer; the library's
            // client also follows the service's next-page links and reads every page.
            string uri = _endpoint.OriginalString + (_filter == null ? "" : "?$filter=" + Uri.EscapeDataString(_filter));
            using var response = await _client.GetAsync(new Uri(uri, UriKind.RelativeOrAbsolute), cancellationToken);
            response.EnsureSuccessStatusCode();
            var rows = Offline.DatasyncJson.ParseArray(await response.Content.ReadAsStringAsync(cancellationToken));
            return rows.Select(row => (TEntity)row.ToObject(typeof(TEntity), Offline.DatasyncJson.Serializer)).ToList();
        }
    }

    /// <summary>
    /// Writes ==, !=, &lt;, &lt;=, &gt;, &gt;=, &amp;&amp; and || over members of the row; every part that does not
    /// use the row (captured variables, constants) is evaluated and written as a literal.
    /// </summary>
    internal class FilterWriter(ParameterExpression row)
    {
        public string Write(Expression node)
        {
            if (node is UnaryExpression { NodeType: ExpressionType.Convert or ExpressionType.ConvertChecked } convert && UsesRow(convert))
            {
                return Write(convert.Operand);
            }
            if (node is BinaryExpression binary)
            {
                // Only comparisons, and and or are translated here; the library's translator also
                // handles operators and methods such as string functions, which this stub rejects
                // with NotSupportedException.
                string op = binary.NodeType switch
                {
                    ExpressionType.Equal => "eq",
                    ExpressionType.NotEqual => "ne",
                    ExpressionType.LessThan => "lt",
                    ExpressionType.LessThanOrEqual => "le",
                    ExpressionType.GreaterThan => "gt",
                    ExpressionType.GreaterThanOrEqual => "ge",
                    ExpressionType.AndAlso => "and",
                    ExpressionType.OrElse => "or",
                    _ => throw new NotSupportedException($"Der Ausdruck {binary} kann nicht als $filter gesendet werden.")
                };
                return $"({Write(binary.Left)} {op} {Write(binary.Right)})";
            }
            if (node is MemberExpression member && member.Expression == row)
            {
                return Offline.DatasyncJson.Naming.GetPropertyName(member.Member.Name, false);
            }
            if (UsesRow(node))
            {
                throw new NotSupportedException($"Der Ausdruck {node} kann nicht als $filter gesendet werden.");
            }
            return Literal(Expression.Lambda(node).Compile().DynamicInvoke());
        }

        private bool UsesRow(Expression node)
        {
            var finder = new RowFinder(row);
            finder.Visit(node);
            return finder.Found;
        }

        private static string Literal(object value) => value switch
        {
            null => "null",
            string s => "'" + s.Replace("'", "''") + "'",
            bool b => b ? "true" : "false",
            Guid g => $"guid'{g}'",
            DateTimeOffset d => $"datetimeoffset'{d.ToString("o", CultureInfo.InvariantCulture)}'",
            DateTime d => $"datetime'{d.ToString("o", CultureInfo.InvariantCulture)}'",
            IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
            _ => "'" + value.ToString().Replace("'", "''") + "'"
        };

        private class RowFinder(ParameterExpression row) : ExpressionVisitor
        {
            public bool Found { get; private set; }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                Found |= node == row;
                return node;
            }
        }
    }
}
