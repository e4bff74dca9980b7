/*
 * An integer curve: keys are kept sorted by time, so BinarySearch can locate them. Evaluate holds
 * the value of the latest key at or before the requested time, with no interpolation. Before the
 * first key and after the last, the wrap mode decides the result. Conversion to and from Unity's
 * AnimationCurve is provided.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class IntegerKeyframe {
  public int time;
  public int value;

  /// <summary>
  /// Used by the object initializers in AddKey, Evaluate and RemoveKeyAtTime.
  /// </summary>
  public IntegerKeyframe() { }
  public IntegerKeyframe( int time, int value ) {
    this.time = time;
    this.value = value;
  }
}

[Serializable]
public class IntegerAnimCurve : IComparer<IntegerKeyframe> {
  /// <summary>
  /// Private but marked for Unity serialization. Every method relies on it staying ordered by time.
  /// </summary>
  [SerializeField]
  private List<IntegerKeyframe> keys;
  public WrapMode postWrapMode;
  public WrapMode preWrapMode;

  public IntegerAnimCurve( params IntegerKeyframe[] keysIn ) {
    this.keys = new List<IntegerKeyframe>();
    for( int i = 0; i < keysIn.Length; i++ ) {
      this.AddKey( keysIn[i].time, keysIn[i].value );
    }
  }

  public IntegerAnimCurve( AnimationCurve floatCurve ) {
    this.keys = new List<IntegerKeyframe>();
    this.FromAnimationCurve( floatCurve );
  }

  public IntegerAnimCurve() {
    this.keys = new List<IntegerKeyframe>();
  }

  /// <summary>
  /// Orders by time only, so a probe key with any value matches a stored key at the same time.
  /// </summary>
  public int Compare( IntegerKeyframe x, IntegerKeyframe y ) {
    if( x.time < y.time ) {
      return -1;
    }
    if( x.time == y.time ) {
      return 0;
    }
    return 1;
  }

  public void SortKeys() {
    this.keys.Sort( this );
  }

  public int AddKey( int time, int value ) {
    return this.AddKey( new IntegerKeyframe {
      time = time,
      value = value
    } );
  }

  /// <summary>
  /// A time with no key is ignored.
  /// </summary>
  public void RemoveKeyAtTime( int time ) {
    int key = this.keys.BinarySearch( new IntegerKeyframe {
      time = time,
      value = 0
    }, this );
    if( key < 0 ) {
      return;
    }
    this.keys.RemoveAt( key );
  }

  public int Evaluate( int time ) {
    // An empty curve evaluates to 0.
    if( this.keys.Count == 0 ) {
      return 0;
    }
    int index = this.keys.BinarySearch( new IntegerKeyframe {
      time = time,
      value = 0
    }, this );
    if( index >= 0 ) {
      return this.keys[index].value;
    }
    // ~index is the insertion point. With keys at 0, 10 and 20, Evaluate(15) gets 2, steps back to
    // 1 and returns the value at time 10.
    index = ~index;
    if( index < this.keys.Count ) {
      index--;
      // The time lies before the first key. Evaluate(-5) gives insertion point 0, and stepping
      // back gives -1.
      if( index < 0 ) {
        switch( this.preWrapMode ) {
          default:
            // Wrap modes other than Default, Once and ClampForever are logged and yield 0.
            Debug.LogError( "Unsupported preWrapMode: " + this.preWrapMode );
            return 0;
          case WrapMode.Default:
          case WrapMode.Once:
          case WrapMode.ClampForever:
            return this.keys[0].value;
        }
      } else {
        return this.keys[index].value;
      }
    } else {
      // The insertion point equals Count, so the time is past the last key.
      switch( this.postWrapMode ) {
        default:
          Debug.LogError( "Unsupported postWrapMode: " + this.postWrapMode );
          return 0;
        case WrapMode.Default:
        case WrapMode.Once:
        case WrapMode.ClampForever:
          return this.keys[this.keys.Count - 1].value;
      }
    }
  }

  /// <summary>
  /// Keeps the list sorted. A key at an existing time replaces it, so a later duplicate wins.
  /// Returns the key's position.
  /// </summary>
  public int AddKey( IntegerKeyframe key ) {
    int index = this.keys.BinarySearch( key, this );
    if( index >= 0 ) {
      this.keys[index] = key;
    } else {
      index = ~index;
      this.keys.Insert( index, key );
    }
    return index;
  }

  public void ClearKeys() {
    this.keys.Clear();
  }

  public int keyCount {
    get {
      return this.keys.Count;
    }
  }

  public int GetKeyValue( int i ) {
    return this.keys[i].value;
  }

  public int GetKeyTime( int i ) {
    return this.keys[i].time;
  }

  public AnimationCurve ToAnimationCurve( bool isFixedPoint ) {
    Keyframe[] array = new Keyframe[this.keys.Count];

    if( isFixedPoint ) {
      for( int i = 0; i < this.keys.Count; i++ ) {
        // isFixedPoint divides time and value by 4096. An infinite in-tangent with a zero
        // out-tangent gives stepped segments, matching Evaluate.
        array[i] = new Keyframe( FxMath.ToFloat( this.keys[i].time ), FxMath.ToFloat( this.keys[i].value ), float.PositiveInfinity, 0f );
      }
    } else {
      for( int i = 0; i < this.keys.Count; i++ ) {
        array[i] = new Keyframe( this.keys[i].time, this.keys[i].value, float.PositiveInfinity, 0f );
      }
    }
    return new AnimationCurve( array ) {
      preWrapMode = this.preWrapMode,
      postWrapMode = this.postWrapMode
    };
  }

  public void FromAnimationCurve( AnimationCurve src ) {
    keys.Clear();
    for( int i = 0; i < src.keys.Length; i++ ) {
      // Rounds up with no fixed-point scaling: time 0.2 becomes 1 and value -1.5 becomes -1. Keys
      // whose times round to the same integer overwrite one another.
      AddKey( Mathf.CeilToInt( src.keys[i].time ), Mathf.CeilToInt( src.keys[i].value ) );
    }
    preWrapMode = src.preWrapMode;
    postWrapMode = src.postWrapMode;
  }
}
