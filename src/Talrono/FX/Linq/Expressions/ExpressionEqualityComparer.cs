using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Talrono.FX.Linq.Expressions
{
	/// <summary>
	/// Compares expression trees by structure: node types, types, methods, constant values and the
	/// positions of the parameters.
	/// </summary>
	public sealed class ExpressionEqualityComparer : IEqualityComparer<Expression>
	{
		public static ExpressionEqualityComparer Default { get; } = new ExpressionEqualityComparer();

		public bool Equals(Expression x, Expression y) => Equal(x, y, new List<ParameterExpression>(), new List<ParameterExpression>());

		public int GetHashCode(Expression obj)
		{
			// Node types and types only: enough to spread the trees, and equal trees agree on them.
			unchecked
			{
				int hash = 17;
				foreach (var node in Flatten(obj))
					hash = hash * 31 + ((int)node.NodeType * 397 ^ node.Type.GetHashCode());
				return hash;
			}
		}

		static IEnumerable<Expression> Flatten(Expression e)
		{
			if (e == null)
				yield break;
			yield return e;
			foreach (var child in Children(e))
				foreach (var node in Flatten(child))
					yield return node;
		}

		static IEnumerable<Expression> Children(Expression e)
		{
			switch (e)
			{
				case UnaryExpression u: return new[] { u.Operand };
				case BinaryExpression b: return new[] { b.Left, b.Right };
				case ConditionalExpression c: return new[] { c.Test, c.IfTrue, c.IfFalse };
				case InvocationExpression i: return new[] { i.Expression }.Concat(i.Arguments);
				case LambdaExpression l: return new[] { l.Body };
				case MethodCallExpression m: return new[] { m.Object }.Concat(m.Arguments);
				case NewArrayExpression n: return n.Expressions;
				default: return Enumerable.Empty<Expression>();
			}
		}

		static bool Equal(Expression x, Expression y, List<ParameterExpression> xs, List<ParameterExpression> ys)
		{
			if (x == null || y == null)
				return x == y;
			if (x.NodeType != y.NodeType || x.Type != y.Type)
				return false;

			switch (x)
			{
				case ConstantExpression cx:
					return Equals(cx.Value, ((ConstantExpression)y).Value);
				case ParameterExpression px:
				{
					int i = xs.IndexOf(px);
					int j = ys.IndexOf((ParameterExpression)y);
					// Parameters bound by a lambda match by position; free ones only by identity.
					return i >= 0 || j >= 0 ? i == j : px == y;
				}
				case UnaryExpression ux:
					return ux.Method == ((UnaryExpression)y).Method && Equal(ux.Operand, ((UnaryExpression)y).Operand, xs, ys);
				case BinaryExpression bx:
					return bx.Method == ((BinaryExpression)y).Method && All(Children(x), Children(y), xs, ys);
				case LambdaExpression lx:
				{
					var ly = (LambdaExpression)y;
					if (lx.Parameters.Count != ly.Parameters.Count)
						return false;
					var xs2 = xs.Concat(lx.Parameters).ToList();
					var ys2 = ys.Concat(ly.Parameters).ToList();
					return Equal(lx.Body, ly.Body, xs2, ys2);
				}
				case MethodCallExpression mx:
					return mx.Method == ((MethodCallExpression)y).Method && All(Children(x), Children(y), xs, ys);
				case ConditionalExpression _:
				case InvocationExpression _:
				case NewArrayExpression _:
					return All(Children(x), Children(y), xs, ys);
				default:
					return x == y;
			}
		}

		static bool All(IEnumerable<Expression> x, IEnumerable<Expression> y, List<ParameterExpression> xs, List<ParameterExpression> ys)
		{
			var a = x.ToList();
			var b = y.ToList();
			if (a.Count != b.Count)
				return false;
			for (int i = 0; i < a.Count; i++)
				if (!Equal(a[i], b[i], xs, ys))
					return false;
			return true;
		}
	}
}
