using System;
namespace Talmevio.Seltetec.Common.Id {
	public static class SeltetecIdUtil {
		/// <summary>
		/// Makes a Guid id from an int id: the int fills the first field and the rest is zero, so
		/// the same int always gives the same Guid and 0 gives the empty Guid.
		/// </summary>
		public static SeltetecId<Guid> NewSeltetecIdGuid(int id) {
			return new SeltetecId<Guid>(new Guid(id, 0, 0, new byte[8]));
		}
	}
}
