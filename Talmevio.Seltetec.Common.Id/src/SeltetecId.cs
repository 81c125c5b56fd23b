/*
 * A generic wrapper around one identifier value of type T that counts null or default(T) as empty.
 * Values arrive through constructors or SetValue, where DBNull becomes default(T), and leave
 * through Bind as SQL command parameters. Equality and hashing go by the wrapped value alone.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.Serialization;
namespace Talmevio.Seltetec.Common.Id {
	[Serializable]
	public class SeltetecId<T> : ICloneable {
		private T value;
		
		public static readonly SeltetecId<T> empty = new SeltetecId<T>();
		public static SeltetecId<T> Empty {
			get {
				// Returns a new instance on each call, so setting Value on the result leaves the
				// shared empty field unchanged.
				return new SeltetecId<T>(empty.Value);
			}
		}
		public T Value {
			get { return this.value; }
			set { this.value = value; }
		}
		public bool IsEmpty {
			// The null check comes first so Value.Equals is never called on null; for int, 0
			// counts as empty.
			get { return value == null || Value.Equals(default(T)); }
		}
		public SeltetecId(SeltetecId<T> copy) {
			value = default(T);
			Value = copy.Value;
		}
		public SeltetecId() {
			value = default(T);
		}
		public SeltetecId(object initialValue) {
			SetValue(initialValue);
		}
		public SeltetecId(T initialValue) {
			value = initialValue;
		}
		public void SetValue(object newValue) {
			// A value that is neither DBNull, a SeltetecId<T> nor a T makes the cast throw
			// InvalidCastException.
			if ( newValue == DBNull.Value ) {
				value = default(T);
			} else if ( newValue is SeltetecId<T> ) {
				value = ((SeltetecId<T>)newValue).Value;
			} else {
				value = (T)newValue;
			}
		}
		public void Bind(SqlCommand command, string paramName) {
			if ( IsEmpty ) {
				// An empty value type binds as default(T), e.g. 0 for int; only an empty reference
				// binds DBNull.
				if ( value is ValueType ) {
					command.Parameters.AddWithValue(paramName, default(T));
				} else {
					command.Parameters.AddWithValue(paramName, DBNull.Value);
				}
			} else {
				command.Parameters.AddWithValue(paramName, value);
			}
		}
		public void Bind(IDbCommand command, string paramName) {
			IDbDataParameter param = command.CreateParameter();
			param.ParameterName = paramName;
			if ( IsEmpty ) {
				if ( value is ValueType ) {
					param.Value = default(T);
				} else {
					param.Value = DBNull.Value;
				}
			} else {
				param.Value = value;
			}
			command.Parameters.Add(param);
		}
		public override bool Equals(object obj) {
			// Also accepts a bare T, so an id holding 5 equals the boxed int 5.
			if ( obj is SeltetecId<T> ) {
				SeltetecId<T> comp = (SeltetecId<T>)obj;
				return object.Equals(Value, comp.Value);
			} else if ( obj is T ) {
				return object.Equals(Value, (T)obj);
			} else {
				return false;
			}
		}
		public override int GetHashCode() {
			return Value == null ? 0 : Value.GetHashCode();
		}
		public override string ToString() {
			return Value == null ? string.Empty : Value.ToString();
		}
		public object Clone() {
			return new SeltetecId<T>(this);
		}
		public SeltetecId<T> Copy() {
			return (SeltetecId<T>)Clone();
		}
		public static bool operator ==(SeltetecId<T> a, SeltetecId<T> b) {
			// Casting to object avoids recursing into this operator.
			if ( (object)a == null ) {
				return (object)b == null;
			}
			return a.Equals(b);
		}
		public static bool operator !=(SeltetecId<T> a, SeltetecId<T> b) {
			return !(a == b);
		}
		public void SetValue(SerializationInfo info, string name) {
			if ( info == null ) {
				throw new ArgumentNullException("info");
				
			}
			// Reads the entry as type T, the first generic argument.
			SetValue(info.GetValue(name, this.GetType().GetGenericArguments()[0]));
		}
	}
}
