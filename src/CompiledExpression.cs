/*
 * Compiles the lambda into a predicate lazily on the first Evaluate, using double-checked locking
 * on the instance. It then drops the expression so only the compiled delegate is kept.
 */
using System;
using System.Linq.Expressions;

sealed class CompiledExpression<T>
{
    public CompiledExpression(LambdaExpression expression)
    {
        m_Expression = expression;
    }

    LambdaExpression? m_Expression;
    Func<T, bool>? m_Predicate;

    public bool Evaluate(T value)
    {
        if (m_Predicate == null)
        {
            lock (this)
            {
                if (m_Predicate == null)
                {
                    m_Predicate = (Func<T, bool>)m_Expression!.Compile();
                    m_Expression = null;
                }
            }
        }
        return m_Predicate(value);
    }
}
