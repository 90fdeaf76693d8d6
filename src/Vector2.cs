/*
 * Holds a two-component float vector with static arithmetic helpers, exact equality and hashing,
 * normalization, distance and angle measures, conversion to and from System.Drawing.Point, and
 * binary read and write. Several constants and the argument names for null checks come from
 * KeyFactory and Messages lookups rather than literals.
 */
using System;
using System.Linq;

namespace Holders
{
  using System.Drawing;
  using System.IO;

  public struct Vector2
  { public float X;
    public float Y;
    /// <summary>
    /// Point's integer coordinates become floats; ToPoint truncates toward zero, so fractional
    /// parts are lost on a round trip.
    /// </summary>
    public Vector2(Point point) : this(point.X, point.Y) { }
    public Vector2(float x, float y)
    { X = x; Y = y; }
    public static readonly Vector2 Zero = new Vector2(KeyFactory.GetSingle(9052), KeyFactory.GetSingle(9056));
    public static Vector2 Negate(Vector2 vector)
    { return new Vector2(-vector.X, -vector.Y); }
    /// <summary>
    /// Add and Subtract work componentwise, e.g. (1,2) plus (3,5) gives (4,7).
    /// </summary>
    public static Vector2 Add(Vector2 left, Vector2 right)
    { Vector2 result;
      result.X = left.X + right.X;
      result.Y = left.Y + right.Y;
      return result;
    }
    public static Vector2 Subtract(Vector2 left, Vector2 right)
    { Vector2 result;
      result.X = left.X - right.X;
      result.Y = left.Y - right.Y;
      return result;
    }
    public static Vector2 Scale(float factor, Vector2 vector)
    { return new Vector2(vector.X * factor, vector.Y * factor); }
    /// <summary>
    /// Float comparison is exact, so values that differ only by rounding are unequal; Equals and
    /// IsNotEqual both build on this.
    /// </summary>
    public static bool IsEqual(Vector2 left, Vector2 right)
    { if (left.X == right.X)
      { return left.Y == right.Y; }
      return KeyFactory.GetInt32(9028) != 0;
    }
    public static bool IsNotEqual(Vector2 left, Vector2 right)
    { return (IsEqual(left, right) ? 1 : 0) == KeyFactory.GetInt32(9032); }
    public static float Dot(Vector2 left, Vector2 right)
    { return left.X * right.X + left.Y * right.Y; }
    public static float DistanceTo(Vector2 left, Vector2 right)
    { var dx = left.X - right.X;
      var dy = left.Y - right.Y;
      return (float)Math.Sqrt(dx * dx + dy * dy); }
    public static Vector2 Normalized(Vector2 vector)
    { Vector2 result = vector;
      result.Normalize(); return result;
    }
    /// <summary>
    /// Both parameters are struct copies, so normalizing them leaves the caller's vectors
    /// unchanged; Acos of the unit dot product gives an unsigned angle, which is then scaled by a
    /// KeyFactory factor depending on the X difference of the unit vectors.
    /// </summary>
    public static float AngleBetween(Vector2 from, Vector2 to)
    { from.Normalize();
      to.Normalize();
      float result = (float)Math.Acos(Dot(from, to));
      if (to.X - from.X < KeyFactory.GetSingle(9036))
      { result *= KeyFactory.GetSingle(9040); }
      return result;
    }
    /// <summary>
    /// Reads X then Y as single-precision floats, the same order Write emits, so the two must stay
    /// in step.
    /// </summary>
    public static Vector2 Read(BinaryReader reader)
    { ArgumentGuard.NotNull(Messages.Get(29186), reader);
      float x = reader.ReadSingle();
      float y = reader.ReadSingle();
      return new Vector2(x, y);
    }
    public void Write(BinaryWriter writer)
    { ArgumentGuard.NotNull(Messages.Get(29199), writer);
      writer.Write(X);
      writer.Write(Y);
    }
	
    public override bool Equals(object other) { if (!(other is Vector2)){ return KeyFactory.GetInt32(9044) != 0;}
      return IsEqual(this, (Vector2)(other)); }
    public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode(); }
    public void Normalize()
    { float factor = KeyFactory.GetSingle(9048) / Length();
      X *= factor; Y *= factor;
    }
    public float Length()
    { return (float)Math.Sqrt(X * X + Y * Y); }
    public System.Drawing.Point ToPoint() { return new System.Drawing.Point((int)X, (int)Y); }
  }
}
