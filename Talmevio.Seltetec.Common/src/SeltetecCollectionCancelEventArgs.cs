/*
 * Event data for a cancellable collection operation, carrying the affected item and an optional
 * tag, both fixed at construction. Both constructors pass false to CancelEventArgs, so Cancel
 * starts false; handlers may also set CancelReason, which starts empty, and ThrowException, which
 * starts false.
 */
using System;
using System.ComponentModel;

namespace Talmevio.Seltetec.Common
{
	public class SeltetecCollectionCancelEventArgs<ContainedType> : CancelEventArgs
	{
        public SeltetecCollectionCancelEventArgs(ContainedType value)
            : base(false)
        {
            this.itemValue = value;
            this.tagData = null;
        }
        public SeltetecCollectionCancelEventArgs(ContainedType value, Object tag)
            : base(false)
		{
			this.itemValue = value;
			this.tagData = tag;
		}

		public bool ThrowException
		{
			get { return this.throwException; }
			set { this.throwException = value; }
		}

		public string CancelReason
		{
			get { return this.cancelReason; }
			set { this.cancelReason = value; }
		}

		public ContainedType Value
		{
			get { return this.itemValue; }
		}

		public object Tag
		{
			get { return this.tagData; }
		}
		
		private ContainedType itemValue;
		private Object tagData;
		private string cancelReason = "";
		private bool  throwException = false;
	}
}
