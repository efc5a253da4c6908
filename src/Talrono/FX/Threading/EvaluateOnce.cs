using System;

namespace Talrono.FX.Threading
{
	/// <summary>
	/// A value worked out on first use, at most once, under a lock.
	/// </summary>
	public sealed class EvaluateOnce<T>
	{
		public EvaluateOnce(T value)
		{
			m_Value = value;
			m_HasValue = true;
			m_SyncRoot = new object();
		}

		public EvaluateOnce(Func<T> factory) : this(factory, new object())
		{
		}

		public EvaluateOnce(Func<T> factory, object syncRoot)
		{
			m_Factory = factory ?? throw new ArgumentNullException(nameof(factory));
			m_SyncRoot = syncRoot ?? throw new ArgumentNullException(nameof(syncRoot));
		}

		readonly object m_SyncRoot;
		Func<T>? m_Factory;
		T m_Value = default!;
		volatile bool m_HasValue;

		public T Value
		{
			get
			{
				if (m_HasValue)
					return m_Value;

				lock (m_SyncRoot)
				{
					if (!m_HasValue)
					{
						m_Value = m_Factory!();
						m_Factory = null;
						m_HasValue = true;
					}
					return m_Value;
				}
			}
		}
	}
}
