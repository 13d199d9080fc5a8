// Stand-in for the query-option handling of Web API OData v3 (not served here): parses $filter,
// $orderby, $skip and $top into LINQ expression trees, with every literal as a query parameter.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace System.Web.Http.OData.Query
{
  internal class ODataQueryException : Exception
  {
    public ODataQueryException(string message) : base(message)
    {
    }
  }

  internal static class QueryOptions
  {
    /// <summary>
    /// This stub reads only $filter, $orderby, $skip and $top, and every other option, such as
    /// $select, $expand or $inlinecount, is silently ignored, while Web API OData v3 applies them.
    /// </summary>
    public static IQueryable Apply(IQueryable query, IEnumerable<KeyValuePair<string, string>> options, int maxTop)
    {
      var values = options.GroupBy(o => o.Key).ToDictionary(g => g.Key, g => g.Last().Value);
      Type type = query.ElementType;
      bool ordered = false;
      if (values.TryGetValue("$filter", out string filter) && !string.IsNullOrWhiteSpace(filter))
      {
        var parameter = Expression.Parameter(type, "x");
        Expression body = new FilterParser(filter, parameter).Parse();
        query = Call(query, "Where", Expression.Lambda(body, parameter), null);
      }
      if (values.TryGetValue("$orderby", out string orderby) && !string.IsNullOrWhiteSpace(orderby))
      {
        foreach (string clause in orderby.Split(','))
        {
          string[] parts = clause.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
          if (parts.Length == 0 || parts.Length > 2 || (parts.Length == 2 && parts[1] != "asc" && parts[1] != "desc"))
          {
            throw new ODataQueryException("$orderby kann nicht gelesen werden: " + orderby);
          }
          query = OrderBy(query, parts[0], ordered, parts.Length == 2 && parts[1] == "desc");
          ordered = true;
        }
      }
      int? skip = Number(values, "$skip"), top = Number(values, "$top");
      if (top > maxTop && maxTop > 0)
      {
        throw new ODataQueryException($"$top darf höchstens {maxTop} sein.");
      }
      // This stub adds an order by a property named Id, and only when the type has one, where the
      // real attribute orders by the entity's key properties; a type without an Id property gets
      // no added order.
      if ((skip.HasValue || top.HasValue) && type.GetProperty("Id") != null)
      {
        // A stable order, so that pages neither overlap nor leave rows out.
        query = OrderBy(query, "Id", ordered, false);
      }
      if (skip.HasValue)
      {
        query = Call(query, "Skip", null, skip.Value);
      }
      if (top.HasValue)
      {
        query = Call(query, "Take", null, top.Value);
      }
      return query;
    }

    private static int? Number(Dictionary<string, string> values, string name)
    {
      if (!values.TryGetValue(name, out string text))
      {
        return null;
      }
      if (!int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out int value))
      {
        throw new ODataQueryException($"{name} kann nicht gelesen werden: {text}");
      }
      return value;
    }

    private static IQueryable OrderBy(IQueryable query, string name, bool thenBy, bool descending)
    {
      var parameter = Expression.Parameter(query.ElementType, "x");
      Expression member = FilterParser.Member(parameter, name);
      string method = (thenBy ? "ThenBy" : "OrderBy") + (descending ? "Descending" : "");
      return Call(query, method, Expression.Lambda(member, parameter), null, member.Type);
    }

    private static IQueryable Call(IQueryable query, string method, LambdaExpression lambda, int? count, Type keyType = null)
    {
      Type[] types = keyType == null ? new[] { query.ElementType } : new[] { query.ElementType, keyType };
      Expression argument = lambda != null ? Expression.Quote(lambda) : FilterParser.Parameter(count.Value, typeof(int));
      return query.Provider.CreateQuery(Expression.Call(typeof(Queryable), method, types, query.Expression, argument));
    }
  }

  /// <summary>
  /// Recursive-descent parser for the $filter grammar: or, and, not, comparisons, parentheses,
  /// member names (ignoring case) and OData v3 literals.
  /// </summary>
  internal class FilterParser
  {
    private static readonly Dictionary<string, ExpressionType> Comparisons = new Dictionary<string, ExpressionType>
    {
      ["eq"] = ExpressionType.Equal, ["ne"] = ExpressionType.NotEqual, ["gt"] = ExpressionType.GreaterThan,
      ["ge"] = ExpressionType.GreaterThanOrEqual, ["lt"] = ExpressionType.LessThan, ["le"] = ExpressionType.LessThanOrEqual,
    };

    private readonly string _text;
    private readonly ParameterExpression _parameter;
    private int _position;

    public FilterParser(string text, ParameterExpression parameter)
    {
      _text = text;
      _parameter = parameter;
    }

    /// <summary>
    /// This grammar has no functions such as substringof or startswith, no arithmetic operators
    /// like add and no property paths with a slash, which OData v3 $filter accepts; each of these
    /// ends here in an ODataQueryException, either for an unknown property or for text left over
    /// after the parse.
    /// </summary>
    public Expression Parse()
    {
      Expression result = ParseOr();
      SkipBlanks();
      if (_position < _text.Length || result.Type != typeof(bool))
      {
        throw Error();
      }
      return result;
    }

    private Expression ParseOr()
    {
      Expression left = ParseAnd();
      while (TryKeyword("or"))
      {
        left = Expression.OrElse(Bool(left), Bool(ParseAnd()));
      }
      return left;
    }

    private Expression ParseAnd()
    {
      Expression left = ParseNot();
      while (TryKeyword("and"))
      {
        left = Expression.AndAlso(Bool(left), Bool(ParseNot()));
      }
      return left;
    }

    private Expression ParseNot()
    {
      return TryKeyword("not") ? Expression.Not(Bool(ParseNot())) : ParseComparison();
    }

    private Expression ParseComparison()
    {
      Operand left = ParsePrimary();
      int start = _position;
      string word = Word();
      if (word != null && Comparisons.TryGetValue(word, out ExpressionType comparison))
      {
        return Compare(comparison, left, ParsePrimary());
      }
      _position = start;
      return left.Literal ? Parameter(left.Value, left.Value?.GetType() ?? typeof(object)) : left.Expression;
    }

    private Operand ParsePrimary()
    {
      SkipBlanks();
      if (_position >= _text.Length)
      {
        throw Error();
      }
      char c = _text[_position];
      if (c == '(')
      {
        _position++;
        Expression inner = ParseOr();
        SkipBlanks();
        if (_position >= _text.Length || _text[_position] != ')')
        {
          throw Error();
        }
        _position++;
        return new Operand { Expression = inner };
      }
      if (c == '\'')
      {
        return new Operand { Literal = true, Value = Quoted() };
      }
      if (char.IsDigit(c) || c == '-' || c == '.')
      {
        return new Operand { Literal = true, Value = NumberLiteral() };
      }
      string word = Word() ?? throw Error();
      if (_position < _text.Length && _text[_position] == '\'')
      {
        string text = Quoted();
        try
        {
          switch (word.ToLowerInvariant())
          {
            case "datetime": return new Operand { Literal = true, Value = DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind) };
            case "datetimeoffset": return new Operand { Literal = true, Value = DateTimeOffset.Parse(text, CultureInfo.InvariantCulture) };
            case "guid": return new Operand { Literal = true, Value = Guid.Parse(text) };
          }
        }
        catch (FormatException)
        {
        }
        throw Error();
      }
      switch (word)
      {
        case "true": return new Operand { Literal = true, Value = true };
        case "false": return new Operand { Literal = true, Value = false };
        case "null": return new Operand { Literal = true, Value = null };
      }
      return new Operand { Expression = Member(_parameter, word) };
    }

    private Expression Compare(ExpressionType comparison, Operand left, Operand right)
    {
      Expression l, r;
      if (left.Literal && right.Literal)
      {
        throw Error();
      }
      if (left.Literal || right.Literal)
      {
        Expression member = left.Literal ? right.Expression : left.Expression;
        object value = left.Literal ? left.Value : right.Value;
        if (value == null && member.Type.IsValueType && Nullable.GetUnderlyingType(member.Type) == null)
        {
          member = Expression.Convert(member, typeof(Nullable<>).MakeGenericType(member.Type));
        }
        Expression constant = Parameter(Convert(value, member.Type), member.Type);
        l = left.Literal ? constant : member;
        r = left.Literal ? member : constant;
      }
      else
      {
        l = left.Expression;
        r = right.Expression;
        if (l.Type != r.Type)
        {
          if (Nullable.GetUnderlyingType(l.Type) == r.Type)
          {
            r = Expression.Convert(r, l.Type);
          }
          else if (Nullable.GetUnderlyingType(r.Type) == l.Type)
          {
            l = Expression.Convert(l, r.Type);
          }
          else
          {
            throw Error();
          }
        }
      }
      try
      {
        if (l.Type == typeof(string) && comparison != ExpressionType.Equal && comparison != ExpressionType.NotEqual)
        {
          l = Expression.Call(typeof(string).GetMethod("Compare", new[] { typeof(string), typeof(string) }), l, r);
          r = Expression.Constant(0);
        }
        return Bool(Expression.MakeBinary(comparison, l, r));
      }
      catch (InvalidOperationException)
      {
        throw Error();
      }
    }

    private Expression Bool(Expression expression)
    {
      if (expression.Type == typeof(bool?))
      {
        return Expression.Equal(expression, Expression.Constant(true, typeof(bool?)));
      }
      return expression.Type == typeof(bool) ? expression : throw Error();
    }

    private object Convert(object value, Type type)
    {
      Type target = Nullable.GetUnderlyingType(type) ?? type;
      try
      {
        switch (value)
        {
          case null:
            return null;
          case object v when target.IsInstanceOfType(v):
            return v;
          case DateTime d when target == typeof(DateTimeOffset):
            return new DateTimeOffset(d);
          case DateTimeOffset d when target == typeof(DateTime):
            return d.UtcDateTime;
          case string s when target == typeof(Guid):
            return Guid.Parse(s);
          case string s when target == typeof(DateTimeOffset):
            return DateTimeOffset.Parse(s, CultureInfo.InvariantCulture);
          case string s when target == typeof(DateTime):
            return DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
          case string s when target.IsEnum:
            return Enum.Parse(target, s, true);
          case IConvertible c when !(c is string) && !(c is bool) && (target.IsPrimitive || target == typeof(decimal)):
            return System.Convert.ChangeType(c, target, CultureInfo.InvariantCulture);
        }
      }
      catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException || e is ArgumentException)
      {
      }
      throw Error();
    }

    /// <summary>
    /// A literal as a field of a closure object, so that EF sends it as a parameter.
    /// </summary>
    internal static Expression Parameter(object value, Type type)
    {
      object box = Activator.CreateInstance(typeof(Box<>).MakeGenericType(type), value);
      return Expression.Field(Expression.Constant(box), "Value");
    }

    internal static Expression Member(Expression parameter, string name)
    {
      // Names match here ignoring case, in $filter and $orderby alike, whereas Web API OData v3
      // matches property names exactly.
      PropertyInfo property = parameter.Type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
      return property != null ? Expression.Property(parameter, property) : throw new ODataQueryException("Unbekannte Eigenschaft: " + name);
    }

    private bool TryKeyword(string keyword)
    {
      int start = _position;
      if (Word() == keyword)
      {
        return true;
      }
      _position = start;
      return false;
    }

    private string Word()
    {
      SkipBlanks();
      int start = _position;
      while (_position < _text.Length && (char.IsLetterOrDigit(_text[_position]) || _text[_position] == '_'))
      {
        _position++;
      }
      return _position > start ? _text.Substring(start, _position - start) : null;
    }

    private string Quoted()
    {
      var text = new System.Text.StringBuilder();
      _position++;
      while (_position < _text.Length)
      {
        char c = _text[_position++];
        if (c == '\'')
        {
          if (_position < _text.Length && _text[_position] == '\'')
          {
            _position++;
          }
          else
          {
            return text.ToString();
          }
        }
        text.Append(c);
      }
      throw Error();
    }

    private object NumberLiteral()
    {
      int start = _position;
      while (_position < _text.Length && (char.IsLetterOrDigit(_text[_position]) || "-+.".IndexOf(_text[_position]) >= 0))
      {
        _position++;
      }
      string text = _text.Substring(start, _position - start);
      char suffix = char.ToUpperInvariant(text[text.Length - 1]);
      string digits = char.IsLetter(suffix) ? text.Substring(0, text.Length - 1) : text;
      var culture = CultureInfo.InvariantCulture;
      bool ok;
      object value;
      switch (suffix)
      {
        case 'M': ok = decimal.TryParse(digits, NumberStyles.Float, culture, out decimal m); value = m; break;
        case 'L': ok = long.TryParse(digits, NumberStyles.AllowLeadingSign, culture, out long l); value = l; break;
        case 'D': ok = double.TryParse(digits, NumberStyles.Float, culture, out double d); value = d; break;
        case 'F': ok = float.TryParse(digits, NumberStyles.Float, culture, out float f); value = f; break;
        default:
          if (int.TryParse(text, NumberStyles.AllowLeadingSign, culture, out int i)) { ok = true; value = i; }
          else if (long.TryParse(text, NumberStyles.AllowLeadingSign, culture, out long n)) { ok = true; value = n; }
          else if (decimal.TryParse(text, NumberStyles.Float, culture, out decimal x)) { ok = true; value = x; }
          else { ok = double.TryParse(text, NumberStyles.Float, culture, out double y); value = y; }
          break;
      }
      return ok ? value : throw Error();
    }

    private void SkipBlanks()
    {
      while (_position < _text.Length && char.IsWhiteSpace(_text[_position]))
      {
        _position++;
      }
    }

    private ODataQueryException Error()
    {
      return new ODataQueryException($"$filter kann nicht gelesen werden (Position {_position}): {_text}");
    }

    private class Operand
    {
      public Expression Expression;
      public bool Literal;
      public object Value;
    }
  }

  internal class Box<T>
  {
    public readonly T Value;

    public Box(T value)
    {
      Value = value;
    }
  }
}
