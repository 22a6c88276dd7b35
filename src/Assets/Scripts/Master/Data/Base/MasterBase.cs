/*
 * Base for master data parsed from CSV text, with helpers that turn cell strings into typed values
 * and fall back to a default when parsing fails. Subclasses supply GenerateCsvData.
 */
using UnityEngine;
using System;
using System.Globalization;

namespace App.Data.Base {
	public abstract class MasterBase {

		protected string csvFiles;

		public MasterBase() {
		}

		public MasterBase( string[] csv ) {
		}

		protected string CastToString( string value ) {
			// A single space is treated as an empty cell.
			if( string.IsNullOrEmpty( value ) || value == " " ) {
				return string.Empty;
			}
			return value;
		}

		protected bool CastToBoolean( string value ) {
			bool _value = false;
			if( !bool.TryParse( value, out _value ) ) {
				return false;
			}
			return _value;
		}

		protected int CastToInt( string value ) {
			int _value = 0;
			if( !int.TryParse( value, out _value ) ) {
				return 0;
			}
			return _value;
		}

		protected float CastToFloat( string value ) {
			float _value = 0f;
			// The invariant culture makes "1.5" and "1,000.5" parse the same on every device
			// locale.
			if( !float.TryParse( value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _value ) ) {
				return 0f;
			}
			return _value;
		}

		protected T CastToEnum<T>( string value ) {
			// The default is the member with value 0, which is returned if Parse throws.
			T _value = ( T )Enum.ToObject( typeof( T ), 0 );
			try {
				_value = ( T )Enum.Parse( typeof( T ), value );
			} catch( Exception e ) {
			}
			return  _value;
		}

		public abstract string[] GenerateCsvData();
	}
}
