// Stand-in for the LinqToTwitter library, which is not served (see README.md beside this file).
// TwitterContext with its Search and Help queries: the values of a query's where clause
// (member == value, joined by &&) become the request's parameters; the answer's JSON is read into
// the entity, the where clause's values are set on it, and the rest of the query (Where, Single,
// SingleOrDefault, …) then runs in memory over that answer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using LinqToTwitter.Common;

namespace LinqToTwitter
{
    public class TwitterContext : IDisposable
    {
        private readonly SingleUserInMemoryCredentialStore _credentials;
        private readonly TwitterExecute _execute;

        public TwitterContext(SingleUserAuthorizer authorizer)
        {
            if (authorizer == null)
                throw new ArgumentNullException(nameof(authorizer));
            _credentials = authorizer.CredentialStore ?? new SingleUserInMemoryCredentialStore();
            _execute = new TwitterExecute(_credentials.ConsumerKey, _credentials.ConsumerSecret, false);
        }

        public IQueryable<Search> Search => new TwitterQueryable<Search>(new TwitterQueryProvider(this));

        public IQueryable<Help> Help => new TwitterQueryable<Help>(new TwitterQueryProvider(this));

        public void Dispose()
        {
        }

        /// <summary>Makes the request for one query and answers its entity, with the query's values set on it.</summary>
        internal object Request(Type entityType, Dictionary<string, object> values)
        {
            var parameters = new List<KeyValuePair<string, string>>();
            object entity;
            if (entityType == typeof(Search))
            {
                Require(values, "Type", SearchType.Search);
                if (!values.ContainsKey("Query") || String.IsNullOrWhiteSpace((string)values["Query"]))
                    throw new ArgumentNullException("Query", "Query filter in where clause is required.");
                AddParameter(parameters, "q", values, "Query");
                AddParameter(parameters, "count", values, "Count");
                AddParameter(parameters, "include_entities", values, "IncludeEntities");
                AddParameter(parameters, "result_type", values, "ResultType");
                AddParameter(parameters, "tweet_mode", values, "TweetMode");
                entity = LinqToTwitter.Search.FromJson(_execute.GetJson("1.1/search/tweets.json", parameters, _credentials.AccessToken, _credentials.AccessTokenSecret));
            }
            else if (entityType == typeof(Help))
            {
                Require(values, "Type", HelpType.RateLimits);
                AddParameter(parameters, "resources", values, "Resources");
                entity = LinqToTwitter.Help.FromJson(_execute.GetJson("1.1/application/rate_limit_status.json", parameters, _credentials.AccessToken, _credentials.AccessTokenSecret));
            }
            else
                throw new NotSupportedException("No request for " + entityType.Name);

            foreach (var value in values)
                entityType.GetProperty(value.Key).SetValue(entity, value.Value);
            return entity;
        }

        private static void Require(Dictionary<string, object> values, string name, object expected)
        {
            if (!values.TryGetValue(name, out object value) || !expected.Equals(value))
                throw new ArgumentException("The where clause must ask for " + name + " == " + expected.GetType().Name + "." + expected, name);
        }

        private static void AddParameter(List<KeyValuePair<string, string>> parameters, string name, Dictionary<string, object> values, string member)
        {
            if (!values.TryGetValue(member, out object value))
                return;
            string text = value is bool b ? (b ? "true" : "false")
                : value is Enum ? value.ToString().ToLowerInvariant()
                : Convert.ToString(value, CultureInfo.InvariantCulture);
            parameters.Add(new KeyValuePair<string, string>(name, text));
        }
    }

    internal class TwitterQueryable<T> : IOrderedQueryable<T>
    {
        internal TwitterQueryable(IQueryProvider provider)
        {
            Provider = provider;
            Expression = Expression.Constant(this);
        }

        internal TwitterQueryable(IQueryProvider provider, Expression expression)
        {
            Provider = provider;
            Expression = expression;
        }

        public Type ElementType => typeof(T);
        public Expression Expression { get; }
        public IQueryProvider Provider { get; }

        public IEnumerator<T> GetEnumerator()
        {
            return Provider.Execute<IEnumerable<T>>(Expression).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    internal class TwitterQueryProvider : IQueryProvider
    {
        private readonly TwitterContext _context;

        internal TwitterQueryProvider(TwitterContext context)
        {
            _context = context;
        }

        public IQueryable<TElement> CreateQuery<TElement>(Expression expression)
        {
            return new TwitterQueryable<TElement>(this, expression);
        }

        public IQueryable CreateQuery(Expression expression)
        {
            Type elementType = expression.Type.GetInterfaces().Concat(new[] { expression.Type })
                .First(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>)).GetGenericArguments()[0];
            return (IQueryable)Activator.CreateInstance(typeof(TwitterQueryable<>).MakeGenericType(elementType),
                BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { this, expression }, null);
        }

        public object Execute(Expression expression)
        {
            return Execute<object>(expression);
        }

        public TResult Execute<TResult>(Expression expression)
        {
            var root = new RootFinder();
            root.Visit(expression);
            Type entityType = new MethodCallExpressionTypeFinder().GetGenericType(expression) ?? root.Root.ElementType;

            var values = new Dictionary<string, object>();
            new WhereReader(values).Visit(expression);

            IList answer = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(entityType));
            answer.Add(_context.Request(entityType, values));
            IQueryable local = Queryable.AsQueryable(answer);

            Expression rewritten = new RootReplacer(root.Root, local).Visit(expression);
            if (typeof(IEnumerable).IsAssignableFrom(typeof(TResult)) && rewritten.Type != typeof(string))
                return (TResult)local.Provider.CreateQuery(rewritten);
            return local.Provider.Execute<TResult>(rewritten);
        }

        /// <summary>Finds the query's source, the TwitterQueryable the context handed out.</summary>
        private class RootFinder : ExpressionVisitor
        {
            internal IQueryable Root;

            protected override Expression VisitConstant(ConstantExpression node)
            {
                if (Root == null && node.Value is IQueryable queryable && queryable.Provider is TwitterQueryProvider)
                    Root = queryable;
                return node;
            }
        }

        private class RootReplacer : ExpressionVisitor
        {
            private readonly IQueryable _root;
            private readonly IQueryable _replacement;

            internal RootReplacer(IQueryable root, IQueryable replacement)
            {
                _root = root;
                _replacement = replacement;
            }

            protected override Expression VisitConstant(ConstantExpression node)
            {
                return node.Value == _root ? Expression.Constant(_replacement) : node;
            }
        }

        /// <summary>Collects "member == value" of every Where lambda (parts joined by &&).</summary>
        private class WhereReader : ExpressionVisitor
        {
            private readonly Dictionary<string, object> _values;

            internal WhereReader(Dictionary<string, object> values)
            {
                _values = values;
            }

            protected override Expression VisitMethodCall(MethodCallExpression node)
            {
                if (node.Method.Name == "Where" && node.Arguments.Count == 2)
                    ReadCondition(StripQuotes(node.Arguments[1]));
                return base.VisitMethodCall(node);
            }

            private void ReadCondition(Expression condition)
            {
                if (condition is LambdaExpression lambda)
                    ReadCondition(lambda.Body);
                else if (condition.NodeType == ExpressionType.AndAlso)
                {
                    var and = (BinaryExpression)condition;
                    ReadCondition(and.Left);
                    ReadCondition(and.Right);
                }
                else if (condition.NodeType == ExpressionType.Equal)
                {
                    var equal = (BinaryExpression)condition;
                    MemberExpression member = EntityMember(equal.Left);
                    Expression other = equal.Right;
                    if (member == null)
                    {
                        member = EntityMember(equal.Right);
                        other = equal.Left;
                    }
                    if (member != null)
                    {
                        Type type = ((PropertyInfo)member.Member).PropertyType;
                        object value = Expression.Lambda(other).Compile().DynamicInvoke();
                        _values[member.Member.Name] = type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                    }
                }
            }

            private static MemberExpression EntityMember(Expression expression)
            {
                while (expression.NodeType == ExpressionType.Convert)
                    expression = ((UnaryExpression)expression).Operand;
                return expression is MemberExpression member && member.Expression is ParameterExpression && member.Member is PropertyInfo ? member : null;
            }

            private static Expression StripQuotes(Expression expression)
            {
                while (expression.NodeType == ExpressionType.Quote)
                    expression = ((UnaryExpression)expression).Operand;
                return expression;
            }
        }
    }
}
