/*
 * Maps the progress of a transition to an eased value. Every curve is written once as an
 * accelerating In; Out mirrors it, and the in-out and out-in forms play the two halves in half the
 * time each. Calc clamps t and returns the endpoints exactly before choosing a form. The
 * four-argument Calc repeats the result back and forth by splitting t into passes.
 */
using UnityEngine;

/// <summary>
/// Easing curves (Robert Penner's equations). Calc maps a percent t (0..1) of a transition to 0..1.
/// type: one of TYPES; ease: 0 = out (decelerating), 1 = in (accelerating), 2 = in-out, 3 = out-in.
/// </summary>
public static class TransitionCS {
	public static class TYPES {
		public const int linear = 1;
		public const int quad = 2;
		public const int cubic = 3;
		public const int quart = 4;
		public const int quint = 5;
		public const int sine = 6;
		public const int expo = 7;
		public const int circ = 8;
		public const int elastic = 9;
		public const int back = 10;
		public const int bounce = 11;
	}

	private const int EASE_OUT = 0;
	private const int EASE_IN = 1;
	private const int EASE_IN_OUT = 2;
	private const int EASE_OUT_IN = 3;

	/// <summary>
	/// Shared by every elastic and back curve; nothing in this class changes them.
	/// </summary>
	private static ElasticTransitionCSParams elasticParams = new ElasticTransitionCSParams( 0.3f, 1f );
	private static BackTransitionCSParams backParams = new BackTransitionCSParams( 1.70158f );

	/// <summary>
	/// The eased value of t (clamped to 0..1): 0 at t = 0, 1 at t = 1.
	/// </summary>
	public static float Calc( int type, int ease, float t ) {
		t = Mathf.Clamp01( t );
		// The endpoints are returned exactly, so the curves that overshoot (elastic, back, bounce)
		// still start at 0 and end at 1.
		if (t == 0) return 0;
		if (t == 1) return 1;

		switch (ease) {
			case EASE_OUT:
				return Out( type, t );
			case EASE_IN_OUT:
				// Example, quad at t = 0.75: 0.5 + Out(quad, 0.5) * 0.5 = 0.5 + 0.75 * 0.5 =
				// 0.875.
				return t < 0.5f ? In( type, t * 2 ) * 0.5f : 0.5f + Out( type, t * 2 - 1 ) * 0.5f;
			case EASE_OUT_IN:
				return t < 0.5f ? Out( type, t * 2 ) * 0.5f : 0.5f + In( type, t * 2 - 1 ) * 0.5f;
			case EASE_IN:
			default:
				return In( type, t );
		}
	}

	/// <summary>
	/// The transition played multi times back and forth within t = 0..1 (0 -> 1 -> 0 ...);
	/// a multi of 1 or less plays it once.
	/// </summary>
	public static float Calc( int type, int ease, float t, float multi ) {
		if (multi <= 1) return Calc( type, ease, t );

		float passes = Mathf.Clamp01( t ) * multi;
		// Capping the pass keeps t = 1 at the end of the last pass instead of starting a new one:
		// multi 2, t = 1 gives passes 2, pass 1 and percent 1, so the reversed pass ends at 0.
		int pass = Mathf.Min( Mathf.FloorToInt( passes ), Mathf.CeilToInt( multi ) - 1 );
		float passPercent = passes - pass;

		return pass % 2 == 0 ? Calc( type, ease, passPercent ) : Calc( type, ease, 1 - passPercent );
	}

	public static float SimpleEaseInOutQuad( float t ) {
		t = Mathf.Clamp01( t );
		// The same curve as quad in-out without the lookup: t = 0.75 gives -1 + 2.5 * 0.75 =
		// 0.875.
		return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
	}

	private static float Out( int type, float t ) {
		// Out is In turned by half a turn about (0.5, 0.5).
		return 1 - In( type, 1 - t );
	}

	private static float In( int type, float t ) {
		switch (type) {
			case TYPES.quad:
				return t * t;
			case TYPES.cubic:
				return t * t * t;
			case TYPES.quart:
				return t * t * t * t;
			case TYPES.quint:
				return t * t * t * t * t;
			case TYPES.sine:
				return 1 - Mathf.Cos( t * Mathf.PI * 0.5f );
			case TYPES.expo:
				// Without the explicit zero, t = 0 would give 2^-10, about 0.001.
				return t == 0 ? 0 : Mathf.Pow( 2, 10 * (t - 1) );
			case TYPES.circ:
				return 1 - Mathf.Sqrt( 1 - t * t );
			case TYPES.elastic:
				return ElasticIn( t, elasticParams );
			case TYPES.back:
				return t * t * ((backParams.overshoot + 1) * t - backParams.overshoot);
			case TYPES.bounce:
				return 1 - BounceOut( 1 - t );
			default:
				return t;
		}
	}

	private static float ElasticIn( float t, ElasticTransitionCSParams p ) {
		if (t == 0 || t == 1) return t;

		float amplitude = p.amplitude;
		float s;
		// An amplitude below 1 is raised to 1, with a quarter-period phase shift; otherwise the
		// shift is taken from asin(1 / amplitude).
		if (amplitude < 1) {
			amplitude = 1;
			s = p.period / 4;
		} else {
			s = p.period / (2 * Mathf.PI) * (float) System.Math.Asin( 1 / amplitude );
		}
		t -= 1;
		return -(amplitude * Mathf.Pow( 2, 10 * t ) * Mathf.Sin( (t - s) * (2 * Mathf.PI) / p.period ));
	}

	private static float BounceOut( float t ) {
		// 7.5625 is 2.75², so the first arc reaches exactly 1 at t = 1 / 2.75; the later arcs dip
		// back to 0.75, 0.9375 and 0.984375.
		if (t < 1 / 2.75f) return 7.5625f * t * t;
		if (t < 2 / 2.75f) {
			t -= 1.5f / 2.75f;
			return 7.5625f * t * t + 0.75f;
		}
		if (t < 2.5f / 2.75f) {
			t -= 2.25f / 2.75f;
			return 7.5625f * t * t + 0.9375f;
		}
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}
}
