namespace Talmevio.Seltetec.Common
{
	using System;

	/// <summary>
	/// Triple
	/// </summary>
	public class Triple<T1, T2, T3> : ICloneable
	{
		#region Data Members

		private T1 first;
		private T2 second;
		private T3 third;

		#endregion

		#region Constructor

		public Triple()
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="inFirst">Left object</param>
		/// <param name="inSecond">Middle object</param>
		/// <param name="inThird">Right object</param>
		public Triple(T1 inFirst, T2 inSecond, T3 inThird)
		{
			this.first = inFirst;
			this.second = inSecond;
			this.third = inThird;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public Triple(Triple<T1, T2, T3> toCopy)
		{
			// Copies the three values as they are, so reference-type members are shared with the
			// source. A null source throws NullReferenceException.
			this.first = toCopy.First;
			this.second = toCopy.Second;
			this.third = toCopy.Third;
		}

		#endregion

		#region Properties

		/// <summary>
		/// First part of the triple
		/// </summary>
		public T1 First
		{
			get { return first; }
			set { first = value; }
		}

		/// <summary>
		/// Second part of the triple
		/// </summary>
		public T2 Second
		{
			get { return second; }
			set { second = value; }
		}

		/// <summary>
		/// Third part of the triple
		/// </summary>
		public T3 Third
		{
			get { return third; }
			set { third = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Shallow clone: changing an object held in First is still visible through the original
		/// triple.
		/// </summary>
		public object Clone()
		{
			return new Triple<T1, T2, T3>(this);
		}
		#endregion Methods
	} // End Class Triple
}
