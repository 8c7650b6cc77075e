/*
 * Keeps an evaluation key in PlayerPrefs and checks a key against a fixed list, ignoring case; the
 * matching entry's position picks a seven-day window counted from a fixed UTC start, and the
 * caller learns whether the key matched and whether the current time falls inside that window.
 */
using System;
using UnityEngine;

internal class PRIRIRIOEvaluation
{
	readonly static DateTime EVAL_START_TIMER = new DateTime( 2013, 3, 1, 0, 0, 0, DateTimeKind.Utc );

	private static string[] keys = new string[] { "EVAL_KEY_PLACEHOLDER_0001" , "EVAL_KEY_PLACEHOLDER_0002" , "EVAL_KEY_PLACEHOLDER_0003" , "EVAL_KEY_PLACEHOLDER_0004" };

	public static string EvaluationKey
	{
		get
		{
			// With nothing saved this yields an empty string, which EvalValidate reports as not
			// good and expired.
			if ( PlayerPrefs.HasKey( KEY_EVAL_TE ) )
			{
				return PlayerPrefs.GetString( KEY_EVAL_TE );
			}
			else
			{
				return string.Empty;
			}
		}

		set
		{
			PlayerPrefs.SetString( KEY_EVAL_TE, value );
		}
	}

	const string KEY_EVAL_TE = "TE_Eval";

	static void GetEvalDates( int index, out DateTime evalStart, out DateTime evalEnd )
	{
		// For example, index 2 starts 14 days after the base date and ends 21 days after it.
		evalStart = EVAL_START_TIMER + TimeSpan.FromDays( 7 * index );
		evalEnd = evalStart + TimeSpan.FromDays( 7 );
	}

	public static void EvalValidate( string key, out bool isKeyGood, out bool isExpired, out int index, out DateTime evalStart, out DateTime evalEnd )
	{
		index = 0;
		isKeyGood = false;
		isExpired = true;

		evalStart = DateTime.MinValue;
		evalEnd = DateTime.MinValue;
		
		if ( String.IsNullOrEmpty( key ) == true )
		{
			isKeyGood = false;
			isExpired = true;

			return;
		}

		// With no match the loop ends with index equal to keys.Length, the key not good, expired,
		// and both dates at MinValue.
		while ( index < keys.Length )
		{
			if ( keys[index].ToLower().Equals( key.ToLower() ) ) 
			{
				GetEvalDates( index, out evalStart, out evalEnd );

				// Both bounds are exclusive, so the exact start or end instant counts as expired.
				if ( evalStart < DateTime.Now && DateTime.Now < evalEnd )
				{
					isKeyGood = true;
					isExpired = false;
				}
				else
				{
					isKeyGood = true;
					isExpired = true;
				}

				break;
			}

			index++;
		}
	}
}
