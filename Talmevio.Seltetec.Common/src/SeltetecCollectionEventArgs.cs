/*
 * Event data carrying a collection item, fixed at construction, and a tag that starts null or as
 * given and that handlers may replace through the Tag setter.
 */
using System;

namespace Talmevio.Seltetec.Common
{
	public class SeltetecCollectionEventArgs<ContainedType> : EventArgs
	{
        public SeltetecCollectionEventArgs(ContainedType value)
		{
			this.itemValue = value;
			this.tagData = null;
		}
        public SeltetecCollectionEventArgs(ContainedType value, Object tag)
		{
			this.itemValue = value;
			this.tagData = tag;
		}

        public ContainedType Value
		{
			get { return this.itemValue; }
		}

		public object Tag
		{
			get { return this.tagData; }
			set { this.tagData = value; }
		}
		
		private ContainedType itemValue;
		private Object tagData;
	}
}
