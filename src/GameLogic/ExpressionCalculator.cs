using System;
using System.Collections.Generic;
using System.Globalization;

namespace GameLogic
{
	/// <summary>
	/// Evaluates the argument expressions that ValueArgs keeps when an argument is not a plain number,
	/// e.g. "体质*0.5+10". Operands are numbers and logic variables, named as LogicManager registers
	/// them (owner title followed by the variable name, e.g. "饱食度Max"); operators are + - * /,
	/// unary minus and parentheses, with the usual precedence.
	/// </summary>
	public static class ExpressionCalculator
	{
		private static Dictionary<string, VariateObject> m_varObjDict = new Dictionary<string, VariateObject>();

		public static void setVarObjDict( Dictionary<string, VariateObject> dict )
		{
			m_varObjDict = dict;
		}

		/// <summary>
		/// Variables are read at the time of the call. An unknown variable throws KeyNotFoundException,
		/// malformed text throws FormatException.
		/// </summary>
		public static double Calucate( string expression )
		{
			int pos = 0;
			double result = _parseSum( expression, ref pos );
			if ( _peek( expression, ref pos ) != '\0' ) {
				throw new FormatException( "Unexpected '" + expression[pos] + "' in expression: " + expression );
			}
			return result;
		}

		private static double _parseSum( string s, ref int pos )
		{
			double result = _parseProduct( s, ref pos );
			while ( true ) {
				char c = _peek( s, ref pos );
				if ( c == '+' ) { ++pos; result += _parseProduct( s, ref pos ); }
				else if ( c == '-' ) { ++pos; result -= _parseProduct( s, ref pos ); }
				else return result;
			}
		}

		private static double _parseProduct( string s, ref int pos )
		{
			double result = _parseUnary( s, ref pos );
			while ( true ) {
				char c = _peek( s, ref pos );
				if ( c == '*' ) { ++pos; result *= _parseUnary( s, ref pos ); }
				else if ( c == '/' ) { ++pos; result /= _parseUnary( s, ref pos ); }
				else return result;
			}
		}

		private static double _parseUnary( string s, ref int pos )
		{
			char c = _peek( s, ref pos );
			if ( c == '-' ) { ++pos; return -_parseUnary( s, ref pos ); }
			if ( c == '+' ) { ++pos; return _parseUnary( s, ref pos ); }
			if ( c == '(' ) {
				++pos;
				double result = _parseSum( s, ref pos );
				if ( _peek( s, ref pos ) != ')' ) {
					throw new FormatException( "Missing ')' in expression: " + s );
				}
				++pos;
				return result;
			}

			// An operand runs to the next operator, parenthesis or blank. It is a number when it
			// starts with a digit or '.', otherwise a variable name.
			int start = pos;
			while ( pos < s.Length && "+-*/() \t".IndexOf( s[pos] ) < 0 ) {
				++pos;
			}
			if ( pos == start ) {
				throw new FormatException( "Missing operand in expression: " + s );
			}
			string token = s.Substring( start, pos - start );
			if ( char.IsDigit( token[0] ) || token[0] == '.' ) {
				return double.Parse( token, CultureInfo.InvariantCulture );
			}
			return m_varObjDict[token].value;
		}

		/// <summary>
		/// Skips blanks and gives the next character, or '\0' at the end.
		/// </summary>
		private static char _peek( string s, ref int pos )
		{
			while ( pos < s.Length && char.IsWhiteSpace( s[pos] ) ) {
				++pos;
			}
			return pos < s.Length ? s[pos] : '\0';
		}
	}
}
