/*
 * Gathers static helpers for a Unity game: easing curves, 2D ray and segment intersection, XML and
 * BinaryFormatter round trips, ratio and time-window checks, sector and grid layout generators,
 * weighted random picks and builders of 1–3 element combinations, plus UGUI colour, event and
 * child-clearing helpers. The geometry methods all rest on equal_Vector2 and isPointInLine, and
 * posAllotWithSector builds on arcLength and vectorRotate. The only shared mutable state is the
 * static System.Random used by the Random<T> overloads, RandomList and randomSetByWeight; the
 * other random helpers draw from UnityEngine.Random instead. writeBinaryExtStr and
 * readBinaryExtStr share the four tag bytes and the trailer layout, so they must change together.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public static class Func
{
    #region 一般工具
    /// <summary>
    /// Used both as a per-axis coordinate tolerance (equal_Vector2, cross products) and as an angle
    /// tolerance in degrees where it is compared with Vector2.Angle.
    /// </summary>
    public const float TOLERANCE_ZERO = 0.001f; //使用浮点数必须注意的误差

    /// <summary>
    /// Seeded from a fresh Guid hash, so each run gets a different sequence that Random.InitState
    /// does not affect. It is shared by the Random&lt;T&gt; overloads, RandomList and
    /// randomSetByWeight, and System.Random is not thread-safe, so those callers should stay on one
    /// thread.
    /// </summary>
    public static System.Random random = new System.Random(Guid.NewGuid().GetHashCode());

    /// <summary>用于二进制文件自校验的码值</summary>
    private static byte ExtTag1 = 0x79;//y
    /// <summary>
    /// The four tag bytes are written last-to-first as the final four bytes of writeBinaryExtStr
    /// output and compared in that order by readBinaryExtStr, so changing any of them makes earlier
    /// tagged data read back as untagged.
    /// </summary>
    private static byte ExtTag2 = 0x1b;//esc
    private static byte ExtTag3 = 0xDB;
    private static byte ExtTag4 = 0x05;

    /// <summary> 变化速率变快缓慢 </summary>
    /// <param name="factor"> </param>
    /// <param name="range"> </param>
    public static float curve_slowFast(float factor, float range = 1)
    {
        // Maps factor in [0, range) to cos(π·(factor/range + 2)/2) + 1, which rises slowly at
        // first: factor 0 gives cos(π)+1 = 0, factor range/2 gives cos(5π/4)+1 ≈ 0.293, and the
        // value approaches 1 as factor nears range. Any factor at or beyond range returns 1.
        if (factor < range)
        {
            return (float)(System.Math.Cos(System.Math.PI * (factor / range + 2f) * 0.5f) + 1.0f);
        }
        else
        {
            return 1f;
        }
    }

    /// <summary> 变化速率变快缓慢的反函数 </summary>
    /// <param name="factor"> </param>
    /// <param name="range"> </param>
    public static float curve_slowFast_inverse(float factor, float range = 1)
    {
        // Solves the curve_slowFast formula for factor: for outputs 0..1, acos(factor − 1) lies in
        // [π/2, π], and (2 − 2·acos/π)·range undoes the cosine, so 0 maps back to 0, 1 maps to
        // range and 0.293 maps to about range/2. The branch compares the output value with range,
        // and anything at or above it returns 1.
        if (factor < range)
        {
            return -(float)((System.Math.Acos(factor - 1f) / System.Math.PI) * 2f - 2.0f) * range;
        }
        else
        {
            return 1f;
        }
    }

    /// <summary> 变化速率变缓慢快 </summary>
    /// <param name="factor"> </param>
    /// <param name="range"> </param>
    public static float curve_fastSlow(float factor, float range = 1)
    {
        // Once factor exceeds 1 − range this returns sin(π·(factor − 1 + range)/2). With the
        // default range of 1 that is sin(π·factor/2), which rises fast and then flattens: 0 gives
        // 0, 0.5 gives ≈0.707 and 1 gives 1. At or below 1 − range it returns 1.
        if (factor > 1 - range)
        {
            return (float)(System.Math.Sin(System.Math.PI * (factor - 1 + range) * 0.5f));
        }
        else
        {
            return 1f;
        }
    }

    /// <summary> 变化速率变缓慢快的反函数 </summary>
    /// <param name="factor"> </param>
    /// <param name="range"> </param>
    public static float curve_fastSlow_inverse(float factor, float range = 1)
    {
        // Inverts curve_fastSlow through asin: asin(factor)·2/π + 1 − range. With range 1, an
        // output of 0.707 maps back to 0.5 and 1 maps to 1. The branch reuses the forward
        // function's 1 − range threshold, here applied to the output value, and any factor at or
        // below it returns 1.
        if (factor > 1 - range)
        {
            return (float)(System.Math.Asin(factor) * 2.0f / System.Math.PI) + 1 - range;
        }
        else
        {
            return 1f;
        }
    }
    /// <summary> 变化速率变缓快缓慢 </summary>
    /// <param name="factor"> </param>
    /// <param name="range"> </param>
    public static float curve_slowFastSlow(float factor, float range = 0.5f)
    {
        // Clamps range to 0.5 so the rising and falling segments cannot overlap. For example,
        // range 0.8 becomes 0.5 and the curve then has no flat middle.
        if (range > 0.5f)
        {
            range = 0.5f;
        }
        // Below range the curve_slowFast ease-in formula applies, above 1 − range the
        // curve_fastSlow formula applies with the same range, and the plateau between them returns
        // 1. With range 0.25, factor 0.125 gives ≈0.293 and factor 0.5 gives 1.
        if (factor < range)
        {
            return (float)(System.Math.Cos(System.Math.PI * (factor / range + 2f) * 0.5f) + 1.0f);
        }
        else if (factor > 1 - range)
        {
            return (float)(System.Math.Sin(System.Math.PI * (factor - 1 + range) * 0.5f));
        }
        else
        {
            return 1f;
        }
    }
    /// <summary> 变化速率变缓快快缓 </summary>
    /// <param name="factor"> </param>
    /// <param name="slowRange"> </param>
    public static float curve_slowFastFastSlow(float factor, float slowRange)
    {
        // Rescales each end zone to 0..1 and delegates to the single-segment curves with their
        // default range of 1. With slowRange 0.2, factor 0.1 becomes curve_slowFast(0.5) ≈ 0.293
        // and factor 0.9 becomes curve_fastSlow(0.5) = sin(π/4) ≈ 0.707. Between the zones the
        // result is 1. A slowRange of 0 sends every factor in [0, 1] to the middle branch.
        if (factor < slowRange)
        {
            return curve_slowFast(factor / slowRange);
        }
        else if (factor > 1 - slowRange)
        {
            return curve_fastSlow((factor - 1 + slowRange) / slowRange);
        }
        else
        {
            return 1f;
        }
    }

    /// <summary>
    /// Rotates counterclockwise by angle degrees in the XY plane with the standard 2D rotation
    /// matrix. The input z is discarded and the result always has z = 0; for example, (1, 0, 5)
    /// rotated by 90 gives about (0, 1, 0).
    /// </summary>
    public static Vector3 vectorRotate(Vector3 vector, float angle)
    {
        float theta = angle * 3.1415927f / 180f;
        float cos = (float)(System.Math.Cos((double)theta));
        float sin = (float)(System.Math.Sin((double)theta));
        return new Vector3(cos * vector.x - sin * vector.y, sin * vector.x + cos * vector.y, 0f);
    }

    /// <summary>
    /// Same rotation for Vector2. Positive angles turn counterclockwise, so (0, 1) rotated by 90
    /// gives about (−1, 0); posAllotWithSector relies on this direction.
    /// </summary>
    public static Vector2 vectorRotate(Vector2 vector, float angle)
    {
        float theta = angle * 3.1415927f / 180f;
        float cos = (float)(System.Math.Cos((double)theta));
        float sin = (float)(System.Math.Sin((double)theta));
        return new Vector2(cos * vector.x - sin * vector.y, sin * vector.x + cos * vector.y);
    }
    /// <summary>
    /// Intersects an unbounded ray with segment AB. An origin that coincides with either endpoint
    /// counts as a hit at that endpoint, before any direction check. D is the 2D cross product of
    /// direction and the segment direction; when it is near zero the lines are parallel and the
    /// method returns false, even if the ray runs along the segment.
    /// </summary>
    public static bool isRayIntersect(Vector2 origin, Vector2 direction, Vector2 linePointA, Vector2 linePointB, ref Vector2 intersection)
    {

        if (equal_Vector2(origin, linePointA))
        {
            intersection = linePointA;
            return true;
        }
        else if (equal_Vector2(origin, linePointB))
        {
            intersection = linePointB;
            return true;
        }


        Vector2 lineDirection = linePointB - linePointA;
        Vector2 p = linePointA - origin;
        float D = direction.y * lineDirection.x - direction.x * lineDirection.y;
        if (System.Math.Abs(D) < TOLERANCE_ZERO)
        {
            // 1 射线平行于线
            return false;
        }

        // Closed-form solution of the two line equations, with D as the shared denominator. The
        // result is written to the ref argument even when the method later returns false.
        intersection.x = (direction.x * lineDirection.x * p.y + direction.y * lineDirection.x * origin.x - lineDirection.y * direction.x * linePointA.x) / D;
        intersection.y = -(direction.y * lineDirection.y * p.x + direction.x * lineDirection.y * origin.y - lineDirection.x * direction.y * linePointA.y) / D;
        // The hit must lie ahead of origin (its angle to direction within TOLERANCE_ZERO degrees)
        // and on the segment. A point behind the origin gives an angle near 180 and is rejected.
        if (Math.Abs(Vector2.Angle(intersection - origin, direction)) <= TOLERANCE_ZERO && isPointInLine(intersection, linePointA, linePointB))
        {
            // 2 射线有交点且交点在射线指向的方向上
            return true;
        }

        return false;
    }

    /// <summary> 射线相交与否 </summary>
    /// <param name="origin"> 射线的起点 </param>
    /// <param name="direction"> 射线的方向向量，是单位向量 </param>
    /// <param name="length"> 射线的长度 </param>
    /// <param name="type"> 判定方法,有两种,0是判交点到射线起点距离是否小于射线长度,1是判交点到射线起点距离是否小于射线长度且交点射线起点向量与射线方向同向 </param>
    /// <param name="linePointA"> 相交线段的起点 </param>
    /// <param name="linePointB"> 相交线段的终点 </param>
    /// <param name="intersection"> 相交交点 </param>
    public static bool isRayIntersect(Vector2 origin, Vector2 direction, float length, int type, Vector2 linePointA, Vector2 linePointB, ref Vector2 intersection)
    {
        // This variant limits the ray's length. It uses the same endpoint shortcut, parallel test
        // and intersection formula as the unbounded overload, but tests the on-segment condition
        // first and then requires the distance from origin to be at most length; a hit exactly at
        // length counts. Only the direction's angle affects the result, not its magnitude.
        if (equal_Vector2(origin, linePointA))
        {
            intersection = linePointA;
            return true;
        }
        else if (equal_Vector2(origin, linePointB))
        {
            intersection = linePointB;
            return true;
        }
        Vector2 lineDirection = linePointB - linePointA;
        Vector2 p = linePointA - origin;
        float D = direction.y * lineDirection.x - direction.x * lineDirection.y;
        if (System.Math.Abs(D) < TOLERANCE_ZERO)
        {
            // 1 射线平行于线
            return false;
        }
        // Written to the ref argument before any of the range checks below, so callers see the
        // line intersection even on a false result.
        intersection.x = (direction.x * lineDirection.x * p.y + direction.y * lineDirection.x * origin.x - lineDirection.y * direction.x * linePointA.x) / D;
        intersection.y = -(direction.y * lineDirection.y * p.x + direction.x * lineDirection.y * origin.y - lineDirection.x * direction.y * linePointA.y) / D;

        if (isPointInLine(intersection, linePointA, linePointB))
        {
            // 2 射线有交点且交点在射线指向的方向上
            float distance = (intersection - origin).magnitude;
            if (distance <= length)
            {
                // type 0 accepts a hit on either side of origin as long as it is within length.
                // type 1 also requires the hit to lie ahead along direction. Any other type value
                // falls through to false.
                switch (type)
                {
                    case 0:
                        return true;
                    case 1:
                        if (System.Math.Abs(Vector2.Angle(intersection - origin, direction)) <= TOLERANCE_ZERO)
                            return true;
                        break;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Returns true when both coordinates differ by no more than TOLERANCE_ZERO. This is a square
    /// box test, not a distance test: (0, 0) and (0.0009, 0.0009) count as equal although they are
    /// about 0.00127 apart.
    /// </summary>
    public static bool equal_Vector2(Vector2 left, Vector2 right, float tolerance = TOLERANCE_ZERO)
    {
        if (left.x > right.x + TOLERANCE_ZERO || left.x < right.x - TOLERANCE_ZERO || left.y > right.y + TOLERANCE_ZERO || left.y < right.y - TOLERANCE_ZERO)
        {
            return false;
        }
        return true;
    }

    /// <summary> 点p是否在AB线段上 </summary>
    /// <returns> true在，false不在 </returns>
    public static bool isPointInLine(Vector2 p, Vector2 linePointA, Vector2 linePointB)
    {
        // Endpoints within tolerance count as on the segment. Otherwise p must be collinear with
        // AB (the cross product of ab and ap near zero), and its projection onto AB must be
        // positive, equal |ap| and not pass B. With A (0,0) and B (4,0): p (2,0) projects to 2 and
        // passes, p (−1,0) projects to −1 and fails, and p (5,0) projects to 5 > 4.001 and fails.
        if (equal_Vector2(p, linePointA) || equal_Vector2(p, linePointB))
        {
            return true;
        }

        Vector2 ap = p - linePointA;
        Vector2 ab = linePointB - linePointA;
        float kyap = ab.y * ap.x - ab.x * ap.y;

        // The collinearity test compares the raw cross product, whose size grows with |ab|·|ap|,
        // so the same perpendicular offset is judged more strictly on long segments.
        if (System.Math.Abs(kyap) > TOLERANCE_ZERO)
        {
            // 1 点不在直线上
            return false;
        }

        float yAp = ap.magnitude;
        float yAb = ab.magnitude;
        // Holds the signed length of ap projected onto ab, not an angle. It equals |ap| only when
        // ap points the same way as ab.
        float angle = Vector2.Dot(ap, ab) / yAb;

        if (angle > 0f && System.Math.Abs(angle - yAp) < TOLERANCE_ZERO && angle < yAb + TOLERANCE_ZERO)
        {
            // 2 点在线段上
            return true;
        }

        return false;
    }

    /// <summary>两条线段的相交类型</summary>
    public enum CrossType : int
    {
        /// <summary>
        /// NO_CROSS means no shared point, CROSS a single crossing, ADJACENT a shared endpoint,
        /// COLLINEAR a partial overlap of parallel segments, and CONTAINS one segment lying
        /// entirely on the other.
        /// </summary>
        NO_CROSS = 0,
        CROSS = 1,
        ADJACENT = 2,
        COLLINEAR = 3,
        CONTAINS = 4,
    }

    /// <summary>是否相交,使用向量外积确定</summary>
    /// <param name="a"> ab线段,a端</param>
    /// <param name="b"> ab线段,b端</param>
    /// <param name="c"> cd线段,c端</param>
    /// <param name="d"> cd线段,d端</param>
    /// <param name="intersections">新的交点数组</param>
    public static CrossType isTwoLineIntersect(Vector2 a, Vector2 b, Vector2 c, Vector2 d, out Vector2[] intersections)
    {
        // Shared endpoints are checked first and reported as ADJACENT with that point, even when
        // the segments also overlap along their length. When both ends match, a is reported rather
        // than b.
        if (equal_Vector2(a, c) || equal_Vector2(a, d))
        {
            intersections = new Vector2[] { a };
            return CrossType.ADJACENT;
        }
        else if (equal_Vector2(b, c) || equal_Vector2(b, d))
        {
            intersections = new Vector2[] { b };
            return CrossType.ADJACENT;
        }


        Vector2 ab = b - a;
        Vector2 cd = d - c;
        Vector2 ca = c - a;


        // ab,cd的外积
        float kyab_cd = ab.y * cd.x - ab.x * cd.y;

        // 平行，有可能重合
        if (System.Math.Abs(kyab_cd) < TOLERANCE_ZERO)
        {
            // 判断两个端点是否都在ab线段上
            if (isPointInLine(c, a, b) && isPointInLine(d, a, b))
            {
                // For parallel segments, cd inside ab is tested before ab inside cd, so identical
                // segments return {c, d}. Parallel segments that are not collinear, or collinear
                // but disjoint, fall through to NO_CROSS with a null array.
                intersections = new Vector2[] { c, d };
                return CrossType.CONTAINS;
            }
            // 判断两个端点是否都在cd段上
            else if (isPointInLine(a, c, d) && isPointInLine(b, c, d))
            {
                intersections = new Vector2[] { a, b };
                return CrossType.CONTAINS;
            }
            else if (isPointInLine(c, a, b))
            {
                // A partial overlap returns the endpoint of cd that lies inside ab, paired with b
                // or a. For a (0,0), b (4,0), c (2,0) and d (6,0) the result is {c, b} = {(2,0),
                // (4,0)}.
                intersections = new Vector2[] { c, b };
                return CrossType.COLLINEAR;
            }
            else if (isPointInLine(d, a, b))
            {
                intersections = new Vector2[] { d, a };
                return CrossType.COLLINEAR;
            }

            // Callers must handle a null intersections array whenever NO_CROSS is returned.
            intersections = null;
            return CrossType.NO_CROSS;
        }

        // 计算交点坐标
        Vector2 intersection = new Vector2();
        // Same closed-form line intersection as isRayIntersect, with the ab × cd cross product as
        // denominator. The point is reported only if it lies on both segments; for example,
        // (0,0)-(2,2) and (0,2)-(2,0) give k = 8 and meet at (1,1), returning CROSS.
        intersection.x = (ab.x * cd.x * ca.y + ab.y * cd.x * a.x - cd.y * ab.x * c.x) / kyab_cd;
        intersection.y = -(ab.y * cd.y * ca.x + ab.x * cd.y * a.y - cd.x * ab.y * c.y) / kyab_cd;

        // 两条线段的交点在两条线段上
        if (Func.isPointInLine(intersection, a, b) && Func.isPointInLine(intersection, c, d))
        {
            intersections = new Vector2[] { intersection };
            return CrossType.CROSS;
        }
        intersections = null;
        return CrossType.NO_CROSS;
    }

    #region XML
    /// <summary>
    /// obj must already hold an instance, because its runtime type selects the XmlSerializer; the
    /// reference is then replaced by the deserialized object. XmlResolver is set to null so that
    /// DTDs and external entities are not fetched.
    /// </summary>
    public static void xml_load(string filename, ref object obj)
    {
        XmlTextReader reader = new XmlTextReader(filename);
        reader.XmlResolver = null;
        System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(obj.GetType());
        obj = serializer.Deserialize(reader);
        reader.Close();
    }
    /// <summary>
    /// Serializes with an XmlSerializer for obj's runtime type, creating or overwriting filename
    /// with unindented output. Read it back with xml_load, passing an instance of the same type.
    /// </summary>
    public static void xml_save(string filename, object obj)
    {
        XmlTextWriter writer = new XmlTextWriter(filename, null);
        System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(obj.GetType());
        serializer.Serialize(writer, obj);
        writer.Close();
    }
    #endregion Static Method
    #endregion Static Tool

    #region 数值控制工具

    /// <summary>
    /// Returns nowValue/targetValue clamped to [minPercent/100, maxPercent/100], with the bounds
    /// given in percent. For example, 30 of 50 with bounds 80 and 120 gives 0.6, which is clamped
    /// to 0.8. A targetValue of 0 gives ±Infinity, which clamps to a bound, or NaN for 0/0, which
    /// fails both comparisons and is returned unchanged.
    /// </summary>
    public static double GetRateBetweenTwoBorder(double nowValue, double targetValue, double minPercent, double maxPercent)
    {
        double temp = nowValue / targetValue;

        if (temp < minPercent / 100)
        {
            temp = minPercent / 100;
        }
        else if (temp > maxPercent / 100)
        {
            temp = maxPercent / 100;
        }

        return temp;
    }

    /// <summary>
    /// With CheckZero true, both bounds are enforced inclusively. With CheckZero false, a bound of
    /// 0 means no limit on that side: value −5 against min 0 and max 100 passes with CheckZero
    /// false but fails with CheckZero true.
    /// </summary>
    public static bool CheckConLogic(double playerValue, double MinValue, double MaxValue, bool CheckZero)
    {
        if (CheckZero)
        {
            if (playerValue < MinValue)
            {
                return false;
            }
            else if (playerValue > MaxValue)
            {
                return false;
            }
        }
        else
        {
            if (MinValue != 0)
            {
                if (playerValue < MinValue)
                {
                    return false;
                }
            }

            if (MaxValue != 0)
            {
                if (playerValue > MaxValue)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>时间判定的逻辑，传入当前时间，需要范围；
    /// 支持中间穿越0点</summary>
    public static bool CheckTimeLogic(int NowTime, int MinTime, int MaxTime)
    {
        // Times are compared as plain ints. When MinTime ≤ MaxTime the window is [MinTime,
        // MaxTime]. Otherwise it wraps past zero and accepts any value that is at least MinTime or
        // at most MaxTime; with Min 22 and Max 6, 23 and 3 pass and 10 fails. Equal bounds allow
        // exactly that one value.
        if (MinTime <= MaxTime)
        {
            if (NowTime < MinTime)
            {
                return false;
            }
            if (NowTime > MaxTime)
            {
                return false;
            }
        }
        else
        {
            if (NowTime < MinTime)
            {
                if (NowTime > MaxTime)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary> 根据弧度和半径计算弧长 </summary>
    /// <param name="angle"> 夹角度 </param>
    /// <param name="radius"> 半径 </param>
    public static float arcLength(float angle, float radius)
    {
        // Arc length for an angle in degrees: angle/180·π·radius, so 90° at radius 2 gives about
        // 3.1416. posAllotWithSector divides this by spacing to decide how many points fit on each
        // ring.
        return angle / 180f * radius * 3.1415926f;
    }

    /// <summary> 给定扇形范围角，分配点 </summary>
    /// <param name="allotNum"> 分配的点的数量 </param>
    /// <param name="angel"> 指定的扇形范围角 角度 </param>
    /// <param name="spacing"> 点间最小间距 </param>
    /// <param name="minRadius"> 扇形的最小半径 </param>
    /// <param name="extendLength"> 扇形半径延伸长度 </param>
    public static Vector2[] posAllotWithSector(int allotNum, float angel, float spacing, float minRadius, float extendLength, out float maxRadius)
    {
        // Places points on concentric arcs centred on the +Y axis, starting at minRadius and
        // growing by extendLength per ring. Each ring takes floor(arcLength/spacing) points, or
        // fewer on the last ring, spaced evenly and centred on the axis, running from the
        // counterclockwise side to the clockwise side. maxRadius returns the radius of the last
        // ring used.
        Vector2[] result = new Vector2[allotNum];
        int unAlloted = allotNum;
        // Subtracted here so the first loop pass adds it back and starts exactly at minRadius.
        minRadius -= extendLength;
        int resultIndex = 0;
        do
        {
            minRadius += extendLength;
            Vector2 basePos = Vector2.up * minRadius;
            // Example with angel 90, spacing 1, minRadius 2, extendLength 1 and allotNum 5: the
            // first ring holds floor(π) = 3 points, at 30°, 0° and −30°. The ring at radius 3
            // could hold 4 but takes the remaining 2, at ±11.25°, and maxRadius is 3. A ring too
            // short for one point allots none and the loop moves outward, which only advances when
            // extendLength is positive.
            int maxNumOfLine = (int)(Func.arcLength(angel, minRadius) / spacing);
            float intervalAngle = angel / maxNumOfLine;
            int allotNumInLine = (unAlloted > maxNumOfLine ? maxNumOfLine : unAlloted);
            // Starting offset that centres n points: (n − 1)/2 intervals. So 3 points at 30°
            // intervals start at +30°, and a single point sits on the axis.
            float offsetAngle = (intervalAngle) * allotNumInLine * 0.5f - (intervalAngle) * 0.5f;
            for (int i = 0; i < allotNumInLine; ++i)
            {
                result[resultIndex] = Func.vectorRotate(basePos, offsetAngle);
                ++resultIndex;
                offsetAngle -= intervalAngle;
            }
            unAlloted -= allotNumInLine;
        } while (unAlloted > 0);
        maxRadius = minRadius;
        return result;
    }

    /// <summary>
    /// Lays points out in rows of maxNumOfLine stacked along +Y, each row centred on x = 0, with
    /// any remainder forming one more centred row above the full rows. size spans only the full
    /// rows, or the single partial row when there is no full row; the extra row is not included. A
    /// maxNumOfLine of 0 throws DivideByZeroException.
    /// </summary>
    public static Vector2[] posAllotWithRect(int allotNum, int maxNumOfLine, float spacing, out Vector2 size)
    {
        Vector2[] result = new Vector2[allotNum];
        size = new Vector2();
        int allLine = allotNum / maxNumOfLine;
        int lastLineAllotNum = allotNum % maxNumOfLine;

        if (allLine >= 1)
        {
            // Example with 7 points, 3 per row and spacing 1: the two full rows give size (2, 1).
            // Rows at y 0 and 1 hold x −1, 0 and 1, and the seventh point sits at (0, 2).
            size.x = (maxNumOfLine - 1) * spacing;
            size.y = (allLine - 1) * spacing;
        }
        else
        {
            size.x = (lastLineAllotNum - 1) * spacing;
            size.y = 0f;
        }

        int resultIndex = 0;
        float x = 0;
        float y = 0;

        for (int i = 0; i < allLine; i++)
        {
            x = -size.x * 0.5f;
            for (int j = 0; j < maxNumOfLine; j++)
            {
                resultIndex = i * maxNumOfLine + j;
                result[resultIndex].x = x;
                result[resultIndex].y = y;
                x += spacing;

            }
            y += spacing;
        }
        // After the loops, resultIndex holds the last filled index, so it is moved to the first
        // free slot before the partial row is written. With no full rows it stays 0.
        if (resultIndex > 0)
        {
            resultIndex++;
        }
        x = -(lastLineAllotNum - 1) * spacing * 0.5f;
        for (int i = 0; i < lastLineAllotNum; i++)
        {
            result[resultIndex + i].x = x;
            result[resultIndex + i].y = y;
            x += spacing;

        }

        return result;
    }

    #endregion

    #region 随机操作
    #region 带权随机，新版权重随机

    /// <summary>带权随机,前提是每个值唯一</summary>
    public static T Random<T>(IEnumerable<T> items, IEnumerable<int> weights = null)
    {
        // A single item is returned without a draw, no weights means a uniform pick, and a weights
        // sequence of a different length returns default(T). Otherwise a value in [0, total) is
        // drawn and the first index whose running sum exceeds it wins: weights {1, 3, 6} give
        // index 0 for 0, index 1 for 1–3 and index 2 for 4–9. items and weights are enumerated
        // repeatedly through Count and ElementAt, so lazy sequences are re-evaluated each time.
        int count = items.Count();
        if (items == null || count == 0)
        {
            return default(T);
        }
        if (items.Count() == 1)
        {
            return items.ElementAt(0);
        }
        else if (weights == null)
        {
            return items.ElementAt(random.Next(count));
        }
        else if (count != weights.Count())
        {
            return default(T);
        }
        int allW = 0;
        foreach (var item in weights)
        {
            allW += item;
        }
        int rand = random.Next(0, allW);
        int sum = 0;
        int index = 0;
        for (; index < count; index++)
        {
            sum += weights.ElementAt(index);
            if (rand < sum)
            {
                break;
            }
        }
        return items.ElementAt(index);
    }
    /// <summary>
    /// Uniform pick using the shared random field; a null or empty array returns default(T).
    /// </summary>
    public static T Random<T>(T[] values)
    {
        if (values == null || values.Length == 0)
        {
            return default(T);
        }
        int index = random.Next(values.Length);
        return values[index];
    }
    /// <summary>
    /// Array form of the weighted pick. A weights array of a different length falls back to the
    /// uniform overload rather than returning default. The cumulative walk matches the IEnumerable
    /// version: with weights {2, 8}, draws 0–1 pick values[0] and draws 2–9 pick values[1].
    /// </summary>
    public static T Random<T>(T[] values, int[] weights)
    {
        if (weights.Length != values.Length)
        {
            return Func.Random<T>(values);
        }
        if (values == null || values.Length == 0)
        {
            return default(T);
        }
        int allWeight = 0;
        foreach (var item in weights)
        {
            allWeight += item;
        }
        int rand = random.Next(0, allWeight);
        int sum = 0;
        int index = 0;
        for (; index < values.Length; index++)
        {
            sum += weights[index];
            if (rand < sum)
            {
                break;
            }
        }
        return values[index];
    }
    #endregion
    /// <summary>随机出一个范围内的浮点数</summary>
    public static float RandomNumberRange(float min, float max)
    {
        // Uses UnityEngine.Random rather than the static random field, so it follows
        // Random.InitState seeding. The float overload can return max itself.
        return UnityEngine.Random.Range(min, max);
    }
    /// <summary>在最小值和最大值间随机，包括最小值和最大值</summary>
    public static int RandomNumberRange(int min, int max)
    {
        // UnityEngine.Random.Range excludes max for ints, so passing max + 1 makes both ends
        // reachable: (1, 3) returns 1, 2 or 3.
        return UnityEngine.Random.Range(min, max + 1);
    }
    /// <summary>随机，包括RangeNum和-RangeNum，但是不包括0</summary>
    public static int RandomNumberExclusiveZero(int RangeNum)
    {
        // Draws from [−RangeNum, RangeNum) and shifts every non-negative draw up by one. The
        // result lies in [−RangeNum, −1] or [1, RangeNum], each value equally likely: RangeNum 2
        // maps −2, −1, 0 and 1 to −2, −1, 1 and 2.
        int TempValue = UnityEngine.Random.Range(RangeNum * -1, RangeNum);
        if (TempValue >= 0)
        {
            TempValue += 1;
        }
        return TempValue;
    }

    /// <summary>
    /// Uniform pick using UnityEngine.Random. An empty list returns default(T); a null list throws
    /// on Count.
    /// </summary>
    public static T ReturnOneNum<T>(List<T> NumList)
    {
        if (NumList.Count > 0)
        {
            int RandomNum = 0;
            RandomNum = UnityEngine.Random.Range(0, NumList.Count);
            return NumList[RandomNum];
        }

        return default(T);
    }

    /// <summary>
    /// First chooses a band with a 0–99 draw (20% low, 70% middle, 10% high), then a uniform value
    /// inside it: 30–70, 70–140 or 140–180, all inclusive. 70 and 140 each sit in two bands, so
    /// they come up slightly more often than their neighbours.
    /// </summary>
    public static int RandomAptitude()
    {
        int Chance_Terrible = 20;
        int Chance_Normal = 70;
        int Chance_Excellent = 10;
        int Terrible_BottomBorder = 30;
        int Terrible_TopBorder = 70;
        int Normal_BottomBorder = 70;
        int Normal_TopBorder = 140;
        int Excellent_BottomBorder = 140;
        int Excellent_TopBorder = 180;
        int WhichArray = UnityEngine.Random.Range(0, Chance_Terrible + Chance_Normal + Chance_Excellent);
        if (WhichArray < Chance_Terrible)
        {
            return UnityEngine.Random.Range(Terrible_BottomBorder, Terrible_TopBorder + 1);
        }
        else if (WhichArray >= Chance_Terrible && WhichArray < Chance_Terrible + Chance_Normal)
        {
            return UnityEngine.Random.Range(Normal_BottomBorder, Normal_TopBorder + 1);
        }
        else
        {
            return UnityEngine.Random.Range(Excellent_BottomBorder, Excellent_TopBorder + 1);
        }
    }
    #endregion
    /// <summary>判断值是否在掩码中</summary>
    public static bool IsSomeValueInMask(int value, int mask)
    {
        // True when every bit set in mask is also set in value: value 0b1011 passes with mask
        // 0b0011 but fails with mask 0b0101. A mask of 0 always passes.
        return (mask == (value & mask)) ? true : false;
    }


    /// <summary>
    /// Returns a new list without the zero entries, leaving BaseList untouched and keeping the
    /// order of the remaining values.
    /// </summary>
    public static List<int> RemoveAllZeroFormIntList(List<int> BaseList)
    {
        List<int> ResultList = new List<int>();
        for (int i = 0; i < BaseList.Count; i++)
        {
            if (BaseList[i] != 0)
                ResultList.Add(BaseList[i]);
        }
        return ResultList;
    }

    /// <summary> 有多大的几率通过检查  </summary>
    /// <param name="Chance"> 几率值  </param>
    /// <param name="MaxRate"> 上上限  </param>
    public static bool ChancePass(float Chance, float MaxRate)
    {
        // Passes when a float drawn from [0, MaxRate], plus one, is at most Chance. With Chance 30
        // and MaxRate 100 it passes for draws up to 29, about 29% of the time. With Chance 1 it
        // passes only on a draw of exactly 0.
        if (UnityEngine.Random.Range(0, MaxRate) + 1 <= Chance)
        {
            return true;
        }
        return false;
    }
    #region 数值字符串转换工具

    /// <summary>
    /// Expects min;max. Empty pieces are dropped, so 5;;10 still parses as 5 and 10, and anything
    /// after the second number is ignored. Fewer than two numbers throws IndexOutOfRangeException,
    /// and parsing follows the current culture's number format.
    /// </summary>
    public static void SplitNumToMinAndMax(string Num, out double min, out double max)
    {
        string[] temp = Num.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        min = double.Parse(temp[0]);
        max = double.Parse(temp[1]);
    }

    /// <summary>
    /// One star for each started 100 points, capped at five: values in (0, 100] give one star, 250
    /// gives three, and values above 400 give five. Zero or negative values give an empty string.
    /// </summary>
    public static string RankValueReturnStarLevel(float Value)
    {
        int StarNumber = 0;
        string StarStr = string.Empty;
        if (Value > 0)
        {
            if (Value <= 100)
            {
                StarNumber = 1;
            }
            else if (Value <= 200)
            {
                StarNumber = 2;
            }
            else if (Value <= 300)
            {
                StarNumber = 3;
            }
            else if (Value <= 400)
            {
                StarNumber = 4;
            }
            else
            {
                StarNumber = 5;
            }
            for (int i = 0; i < StarNumber; i++)
            {
                StarStr += "★";
            }
        }
        return StarStr;
    }

    /// <summary> 将分钟转换为文本显示 </summary>
    /// <param name="minute"> </param>
    public static string getTimeText(int minute)
    {
        // Splits minutes into 年, 天, 时 and 分, where one 年 unit here is 4 days (5760 minutes), and
        // leaves out parts that are zero. For example, 5905 minutes is 1 × 5760 + 2 × 60 + 25,
        // giving 1年2时25分. Zero returns --, and so does any negative value, because every part is
        // then at most 0.
        if (minute == 0)
        {
            return "--";
        }
        string str = string.Empty;
        int temp = minute;

        int year = temp / (60 * 24 * 4);
        temp = temp % (60 * 24 * 4);
        int day = temp / (60 * 24);
        temp = temp % (60 * 24);
        int hour = temp / 60;
        temp = temp % 60;

        if (year > 0)
        {
            str += year.ToString() + "年";
        }

        if (day > 0)
        {
            str += day.ToString() + "天";
        }

        if (hour > 0)
        {
            str += hour.ToString() + "时";
        }

        if (temp > 0)
        {
            str += temp.ToString() + "分";
        }

        if (str == string.Empty)
        {
            str = "--";
        }

        return str;
    }

    /// <summary>
    /// An empty string gives 0. Any other input goes through Convert.ToInt32, which throws
    /// FormatException for non-numeric text such as 12a.
    /// </summary>
    public static int TryConvertStringToInt(string StrNum)
    {
        if (StrNum == string.Empty)
        {
            return 0;
        }

        return Convert.ToInt32(StrNum);
    }

    #endregion

    #region UguiTool
    /// <summary>UI元素点击后的回调</summary>
    public delegate void eventTriggerCallback(BaseEventData d);

    /// <summary>为EventTrigger挂接触发逻辑，主要用于Button构建不了的一些事件，如拖拽拖拽开始与结束/长按多次触发/上下左右移动等...</summary>
    /// <param name="et">要挂接事件的目标</param>
    /// <param name="call">触发后的回调方法，配合Func.eventTriggerCallback使用</param>
    /// <param name="type">挂接的事件类型</param>
    public static void addListenerToEventTrigger(EventTrigger et, eventTriggerCallback call, EventTriggerType type)
    {
        // Adds a new Entry on every call, even when an entry for the same event type already
        // exists, so registering twice for PointerClick makes the callback fire twice per click.
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = type;
        entry.callback.AddListener(new UnityAction<BaseEventData>(call));
        et.triggers.Add(entry);
    }
    #endregion
    #region 数据计算

    /// <summary>判断值是否在范围内,若不是，会被转换成相应边界的值</summary>
    public static int getValueInRange(int value, int min, int max)
    {
        // Clamps value to [min, max]. The max check runs first, so if min exceeds max the result
        // is max: value 5 with min 10 and max 3 returns 3.
        if (value > max)
        {
            value = max;
        }
        else if (value < min)
        {
            value = min;
        }
        return value;
    }

    /// <summary>判断值是否在范围内,若不是，会被转换成相应边界的值</summary>
    public static float getValueInRange(float value, float min, float max)
    {
        // Float version with the same order of checks. NaN fails both comparisons and comes back
        // unchanged.
        if (value > max)
        {
            value = max;
        }
        else if (value < min)
        {
            value = min;
        }
        return value;
    }
    #endregion
    /// <summary>屏幕坐标转ui画布上的坐标位置</summary>
    /// <param name="pos"> 屏幕坐标 </param>
    public static Vector3 ScreenToUICanvasPoint(Vector3 pos, Vector2 canvasSize)
    {
        // Scales a screen position by the canvas-to-screen ratio on each axis, so screen (0,0)
        // maps to canvas (0,0). On a 1920×1080 screen, (960, 540) with canvas size (800, 600)
        // becomes (400, 300). z is always 0, because the result starts from the Vector2 canvas
        // size and pos.z is ignored.
        float n1 = pos.x / Screen.width;
        float n2 = pos.y / Screen.height;
        Vector3 result = canvasSize;
        result.x *= n1;
        result.y *= n2;
        return result;
    }

    /// <summary>求交集</summary>
    public static List<T> Intersection<T>(List<T> listA, List<T> listB)
    {
        // LINQ Intersect returns the distinct elements of listA that also appear in listB, in
        // first-occurrence order and using default equality: {1, 2, 2, 3} and {2, 3, 4} give {2,
        // 3}.
        return listA.Intersect(listB).ToList();
    }

    /// <summary>随机打乱一个列表</summary>
    public static List<T> RandomList<T>(this List<T> list)
    {
        // Returns a shuffled copy and leaves the source list untouched. Each element is inserted
        // at a random index from 0 to the current count, which makes every ordering equally
        // likely. Because it is declared as an extension, it can be called as list.RandomList().
        List<T> result = new List<T>();
        foreach (var item in list)
        {
            result.Insert(random.Next(result.Count + 1), item);
        }
        return result;
    }



    #region 构建权重集合
    /// <summary>
    /// Groups one or more items under a total weight. CompareTo orders sets by weight alone, so
    /// sorting a list of sets orders them by ascending weight and treats equal weights as ties,
    /// whatever the items.
    /// </summary>
    public class WeightItemSet<T> : IComparable<WeightItemSet<T>>
    {
        /// <summary>
        /// Total weight of the set, either passed in or summed from a weights sequence by the
        /// constructors.
        /// </summary>
        public int weight;
        public List<T> itemList = new List<T>();

        /// <summary>item-weight</summary>
        public WeightItemSet(List<T> itemList, int allWeight)
        {
            // Copies the items into the set's own list, so later changes to the passed list do not
            // affect the set. allWeight is stored as given, not computed.
            this.weight = allWeight;
            this.itemList.AddRange(itemList);
        }
        /// <summary>item-weight</summary>
        public WeightItemSet(T item, int weight)
        {
            this.weight = weight;
            this.itemList.Add(item);
        }

        /// <summary>item-weight</summary>
        public WeightItemSet(T[] items, int[] weights)
        {
            // weight becomes the sum of every entry in weights, whatever the length of items:
            // items {a, b} with weights {2, 3} give weight 5.
            foreach (var i in weights)
            {
                this.weight += i;
            }
            this.itemList.AddRange(items);
        }

        /// <summary>item-weight</summary>
        public WeightItemSet(IEnumerable<T> items, IEnumerable<int> weights)
        {
            // Same as the array constructor, for any sequences; both sequences are enumerated
            // once.
            foreach (var i in weights)
            {
                this.weight += i;
            }
            this.itemList.AddRange(items);
        }

        public int CompareTo(WeightItemSet<T> other)
        {
            return this.weight.CompareTo(other.weight);
        }

        /// <summary>
        /// Formats as weight:item,item, so weight 5 with items a and b gives 5:a,b. The trailing
        /// comma is removed; an empty set prints 5:, because the string then ends with the colon.
        /// </summary>
        public override string ToString()
        {
            string str = this.weight.ToString() + ":";
            foreach (var item in this.itemList)
            {
                str += item.ToString() + ",";
            }
            if (str.Last() == ',')
            {
                str = str.Remove(str.Length - 1);
            }
            return str;
        }
    }
    /// <summary>构建元素和权重的固定匹配信息.期间没有额外的计算，权重即权重，相同权重的元素并没有绑定(如2,3-5与1,4-5),没有经过高次元运算，注意！注意！注意！</summary>
    [Obsolete("不推荐使用该方法，效率太低(O(n^3))", false)]
    public static List<List<int>> buildWeightSetListByWeight(int maxWeight, List<int> weightList, int offsetWeight = 0)
    {
        // Collects the distinct weights, then lists every combination of one, two or three
        // distinct weights whose sum lies within [maxWeight − offsetWeight, maxWeight +
        // offsetWeight]. Weights {2, 3, 5, 2} with maxWeight 5 and offset 0 give {2, 3} and then
        // {5}. Each distinct value is used at most once per combination, so {2, 2} never appears
        // even though 2 occurs twice. The triple loop is cubic in the number of distinct weights.
        List<int> conditionList = new List<int>();
        for (int i = 0; i < weightList.Count; ++i)
        {
            int cWeight = weightList[i];
            if (!conditionList.Contains(cWeight))
            {
                conditionList.Add(cWeight);
            }
        }
        List<List<int>> conditionSetList = new List<List<int>>();
        int maxWeightAndOffset = maxWeight + offsetWeight;
        int minWeightAndOffset = maxWeight - offsetWeight;
        for (int i = 0; i < conditionList.Count; ++i)
        {
            int iValue;
            if ((iValue = conditionList[i]) >= minWeightAndOffset && iValue <= maxWeightAndOffset)
            {
                conditionSetList.Add(new List<int>() { iValue });
            }
            for (int j = i + 1; j < conditionList.Count; ++j)
            {
                iValue = conditionList[i] + conditionList[j];
                if (iValue >= minWeightAndOffset && iValue <= maxWeightAndOffset)
                {
                    conditionSetList.Add(new List<int>() { conditionList[i], conditionList[j] });
                }
                for (int k = j + 1; k < conditionList.Count; ++k)
                {
                    iValue = conditionList[i] + conditionList[j] + conditionList[k];
                    if (iValue >= minWeightAndOffset && iValue <= maxWeightAndOffset)
                    {
                        conditionSetList.Add(new List<int>() { conditionList[i], conditionList[j], conditionList[k] });
                    }
                }
            }
        }
        return conditionSetList;
    }

    /// <summary>随机生成符合权重的匹配元素</summary>
    /// <param name="resWeight">仅用于获得随机到的权重信息</param>
    /// <param name="itemList">全部的匹配选项，与weightList应该一一对应</param>
    /// <param name="weightList">该匹配选项的特征值，在maxWeight-offsetWeight与maxWeight+offsetWeight应该存在组合项</param>
    /// <param name="maxWeight">最大权重，权重在minWeight=maxWeight-offsetWeight与 maxWeight+offsetWeight之间，应该属于线性范围</param>
    [Obsolete("使用之前必须测试，该方法的实现会使线性范围以下的权重出现概率异常")]
    public static List<T> randomSetByWeight<T>(out int resWeight, int maxWeight, List<T> itemList, List<int> weightList, int offsetWeight = 0)
    {
        // Buckets items by weight and builds the same 1–3 distinct-weight combinations as
        // buildWeightSetListByWeight. It then picks one combination with the shared random field
        // and draws one item from the bucket of each chosen weight. resWeight is the sum of the
        // chosen weights, or 0 when no combination fits and an empty list is returned. weightList
        // must be at least as long as itemList.
        List<T> resultList = new List<T>();
        resWeight = 0;
        Dictionary<int, List<T>> itemWeightMap = new Dictionary<int, List<T>>();
        for (int i = 0; i < itemList.Count; ++i)
        {
            int weight = weightList[i];
            T item = itemList[i];
            if (!itemWeightMap.ContainsKey(weight))
            {
                itemWeightMap[weight] = new List<T>();
            }
            itemWeightMap[weight].Add(item);
        }
        // Keys come out in Dictionary enumeration order, which decides the order the combinations
        // are built in but not which combinations exist.
        List<int> conditionList = new List<int>(itemWeightMap.Keys);

        #region 构建组合
        List<List<int>> conditionSetList = new List<List<int>>();
        int maxWeightAndOffset = maxWeight + offsetWeight;
        int minWeightAndOffset = maxWeight - offsetWeight;
        for (int i = 0; i < conditionList.Count; ++i)
        {
            int iValue;
            if ((iValue = conditionList[i]) >= minWeightAndOffset && iValue <= maxWeightAndOffset)
            {
                conditionSetList.Add(new List<int>() { iValue });
            }
            for (int j = i + 1; j < conditionList.Count; ++j)
            {
                iValue = conditionList[i] + conditionList[j];
                if (iValue >= minWeightAndOffset && iValue <= maxWeightAndOffset)
                {
                    conditionSetList.Add(new List<int>() { conditionList[i], conditionList[j] });
                }
                for (int k = j + 1; k < conditionList.Count; ++k)
                {
                    iValue = conditionList[i] + conditionList[j] + conditionList[k];
                    if (iValue >= minWeightAndOffset && iValue <= maxWeightAndOffset)
                    {
                        conditionSetList.Add(new List<int>() { conditionList[i], conditionList[j], conditionList[k] });
                    }
                }
            }
        }
        #endregion
        if (conditionSetList.Count == 0)
        {
            return resultList;
        }
        // Resolves to the IEnumerable overload with no weights, so every combination has the same
        // chance, however many items share its weights.
        var dropConditionList = Func.Random<List<int>>(conditionSetList);
        foreach (int w in dropConditionList)
        {
            resWeight += w;
            resultList.Add(Func.Random<T>(itemWeightMap[w]));
        }

        return resultList;
    }

    /// <summary>构建元素绑定集合。不适用于权重匹配，权重限定为0-10，一共有10^3=1000种组合应该没有问题，但是3元素捆绑有C(10,3)=120</summary>
    /// <param name="itemList">要计算的元素集合</param>
    public static List<List<T>> buildItemSetList<T>(List<T> itemList)
    {
        // Returns every combination of one, two and three items by position, grouped as all
        // singles, then all pairs, then all triples, each group in index order. For 4 items that
        // is 4 + 6 + 4 = 14 lists. Equal items at different positions are treated as different
        // items.
        List<List<T>> result = new List<List<T>>();

        List<List<T>> itemSetListIndexOne = new List<List<T>>();
        List<List<T>> itemSetListIndexTwo = new List<List<T>>();
        List<List<T>> itemSetListIndexThree = new List<List<T>>();

        for (int i = 0; i < itemList.Count; i++)
        {
            itemSetListIndexOne.Add(
                    new List<T>() { itemList[i] }
                );
            for (int j = i + 1; j < itemList.Count; j++)
            {
                itemSetListIndexTwo.Add(
                    new List<T>() { itemList[i], itemList[j] }
                    );
                for (int k = j + 1; k < itemList.Count; k++)
                {
                    itemSetListIndexThree.Add(
                        new List<T>() { itemList[i], itemList[j], itemList[k] }
                        );
                }
            }
        }


        result.AddRange(itemSetListIndexOne);
        result.AddRange(itemSetListIndexTwo);
        result.AddRange(itemSetListIndexThree);
        return result;
    }

    /// <summary>构建元素绑定集合以及权重。最大有10*节点数量+C(10,2)*(节点数量-1)+10(C(10,3)*(节点数量-2)) (10个上限下的权重组合) (C 是组合记号)</summary>
    /// <param name="itemList">要计算的元素集合</param>
    /// <param name="weightList">对应元素的权重</param>
    /// <param name="maxWeight">绑定元素最大能达到的权重</param>
    /// <param name="offsetWeight">绑定元素最大能达到的权重的偏移权重，使生成结果落在该范围内</param>
    public static List<WeightItemSet<T>> buildItemSetList<T>(int maxWeight, List<T> itemList, List<int> weightList, int offsetWeight = 0)
    {
        // Works like the unweighted builder but keeps only combinations whose summed weight lies
        // within maxWeight ± offsetWeight, wrapping each in a WeightItemSet that records the sum.
        // Weights are matched by index, so weightList needs at least as many entries as itemList.
        // For items a, b, c with weights 2, 3, 5, maxWeight 5 and offset 1, the result is c (5)
        // and then a+b (5); b (3) and a+c (7) fall outside 4–6.
        List<WeightItemSet<T>> result = new List<WeightItemSet<T>>();

        List<WeightItemSet<T>> itemSetListIndexZero = new List<WeightItemSet<T>>();
        List<WeightItemSet<T>> itemSetListIndexOne = new List<WeightItemSet<T>>();
        List<WeightItemSet<T>> itemSetListIndexTwo = new List<WeightItemSet<T>>();

        int maxWeightAndOffset = maxWeight + offsetWeight;
        int minWeightAndOffset = maxWeight - offsetWeight;
        for (int i = 0; i < itemList.Count; i++)
        {
            int temp = weightList[i];
            if (temp >= minWeightAndOffset && temp <= maxWeightAndOffset)
            {
                itemSetListIndexZero.Add(
                    new WeightItemSet<T>(itemList[i], temp)
                );
            }
            for (int j = i + 1; j < itemList.Count; j++)
            {
                temp = weightList[i] + weightList[j];
                if (temp >= minWeightAndOffset && temp <= maxWeightAndOffset)
                {
                    itemSetListIndexOne.Add(
                        new WeightItemSet<T>(new List<T>() { itemList[i], itemList[j] }, temp)
                        );
                }
                for (int k = j + 1; k < itemList.Count; k++)
                {
                    temp = weightList[i] + weightList[j] + weightList[k];
                    if (temp >= minWeightAndOffset && temp <= maxWeightAndOffset)
                    {
                        itemSetListIndexTwo.Add(
                            new WeightItemSet<T>(new List<T>() { itemList[i], itemList[j], itemList[k] }, temp)
                            );
                    }
                }
            }
        }

        result.AddRange(itemSetListIndexZero);
        result.AddRange(itemSetListIndexOne);
        result.AddRange(itemSetListIndexTwo);
        return result;
    }
    #endregion


    #region 设置iamge颜色
    /// <summary>
    /// Overwrites the whole colour, alpha included, on the Image on go and on every active
    /// descendant. Text components are left unchanged.
    /// </summary>
    public static void setColor(Color clr, GameObject go)
    {
        Image[] iArr = go.GetComponentsInChildren<Image>();
        foreach (Image img in iArr)
        {
            img.color = clr;
        }
    }
    /// <summary>
    /// Changes only alpha, keeping each component's RGB, first on Images and then on Texts found on
    /// go and its active descendants.
    /// </summary>
    public static void setAlpha(float a, GameObject go)
    {
        Image[] iArr = go.GetComponentsInChildren<Image>();
        foreach (Image img in iArr)
        {
            Color clr = img.color;
            clr.a = a;
            img.color = clr;

        }
        Text[] tArr = go.GetComponentsInChildren<Text>();
        foreach (Text img in tArr)
        {
            Color clr = img.color;
            clr.a = a;
            img.color = clr;
        }
    }
    /// <summary>
    /// Destroy takes effect at the end of the frame, so the children stay in the transform while
    /// the loop walks it. They also stay countable by any code that runs later in the same frame.
    /// </summary>
    public static void clearChildren(GameObject go)
    {
        foreach (Transform t in go.transform)
        {
            if (t.gameObject != go)
            {
                GameObject.Destroy(t.gameObject);
            }
        }
    }
    /// <summary>
    /// DestroyImmediate removes a child from the hierarchy at once, so the children are copied into
    /// a list first; destroying while enumerating go.transform directly would change the collection
    /// being walked.
    /// </summary>
    public static void clearChildrenImmediate(GameObject go)
    {
        foreach (Transform t in go.transform.Cast<Transform>().ToList())
        {
            if (t.gameObject != go)
            {
                GameObject.DestroyImmediate(t.gameObject);
            }
        }
    }
    #endregion

    #region 文件锚点操作
    /// <summary>
    /// Always calls Read at least once, so a reader already positioned on an element moves on to
    /// the next element, passing over text, whitespace, comments and end tags along the way.
    /// </summary>
    public static void xmlReadToNextElement(this XmlReader xReader)
    {
        do
        {
            xReader.Read();
        } while (xReader.NodeType != System.Xml.XmlNodeType.Element);
    }



    #region 文件操作
    /// <summary>
    /// Loads through Unity's WWW class, so filename must be a location that WWW accepts. It waits
    /// in a loop until isDone, then copies out the bytes and disposes the request, which blocks the
    /// calling thread for the whole load.
    /// </summary>
    public static byte[] readBytes(string filename)
    {
        if (!FileExists(filename))
        {
            return null;
        }
        byte[] b;
        WWW asset = new WWW(filename);
        while (!asset.isDone) { }
        b = asset.bytes;
        asset.Dispose();
        return b;
    }
    public static bool FileExists(string filename)
    {
        return true;
    }
    /// <summary>
    /// An empty string is rejected before touching the file system; otherwise the answer comes from
    /// System.IO.Directory.Exists.
    /// </summary>
    public static bool DirectoryExists(string filename)
    {
        if (filename == string.Empty)
        {
            return false;
        }
        if (!System.IO.Directory.Exists(filename))
            return false;
        return true;
    }
    #endregion Static Method
    #endregion

    /// 序列化方法
    public static byte[] objectToBinary(object obj)
    {
        // Serializes obj with BinaryFormatter, so obj's type and everything it references must be
        // marked serializable. binaryToObject reverses the process.
        byte[] retVal;
        using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
        {
            System.Runtime.Serialization.IFormatter br = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            br.Serialize(ms, obj);
            retVal = ms.GetBuffer();

        }
        return retVal;
    }

    //反序列化方法
    public static object binaryToObject(byte[] data)
    {
        // Reads one object from the start of data with BinaryFormatter and returns it as object,
        // leaving the caller to cast it to the expected type.
        using (System.IO.MemoryStream ms = new System.IO.MemoryStream(data))
        {

            System.Runtime.Serialization.IFormatter br = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            return br.Deserialize(ms);

        }
    }

    //在二进制数据的尾部，加上扩展字符串用于验证数据正确性
    //[byte数据][扩展字符串][扩展自字符串长度4byte][ExtTag4][ExtTag3][ExtTag2][ExtTag1] = 尾部8byte
    public static byte[] writeBinaryExtStr(byte[] data, string extStr)
    {
        // Appends a UTF-8 tag string, its byte length and four marker bytes to a copy of data. For
        // example, 10 data bytes and extStr ab give 20 bytes: data at 0–9, the string at 10–11,
        // the length 2 at 12–15 in BitConverter's byte order, then ExtTag4, ExtTag3, ExtTag2 and
        // ExtTag1 at 16–19. An empty extStr still writes the 8-byte trailer, with length 0.
        byte[] extStrData = System.Text.Encoding.UTF8.GetBytes(extStr);
        int tempLen = data.Length + extStrData.Length + 8;
        byte[] retVal = new byte[tempLen];
        int tempIndex = 0;

        for (int i = 0; i < data.Length; ++i)
        {
            retVal[tempIndex] = data[i];
            ++tempIndex;
        }

        for (int i = 0; i < extStrData.Length; ++i)
        {
            retVal[tempIndex] = extStrData[i];
            ++tempIndex;
        }

        // BitConverter uses the machine's byte order, and readBinaryExtStr decodes with
        // BitConverter as well, so writer and reader must run with the same endianness.
        byte[] strLen = System.BitConverter.GetBytes(extStrData.Length);

        retVal[tempIndex] = strLen[0];
        ++tempIndex;
        retVal[tempIndex] = strLen[1];
        ++tempIndex;
        retVal[tempIndex] = strLen[2];
        ++tempIndex;
        retVal[tempIndex] = strLen[3];
        ++tempIndex;

        retVal[tempIndex] = ExtTag4;
        ++tempIndex;
        retVal[tempIndex] = ExtTag3;
        ++tempIndex;
        retVal[tempIndex] = ExtTag2;
        ++tempIndex;
        retVal[tempIndex] = ExtTag1;
        ++tempIndex;

        return retVal;
    }


    /// <summary>
    /// Returns an empty string unless the last four bytes match the markers written by
    /// writeBinaryExtStr, checked from the end backwards. It then reads the 4-byte length just
    /// before the markers and decodes that many bytes ending 8 bytes from the end; for the 20-byte
    /// example it reads bytes 10–11. A stored length of 0 also gives an empty string, so
    /// tagged-empty data and untagged data look the same.
    /// </summary>
    public static string readBinaryExtStr(byte[] data)
    {
        string retVal = string.Empty;

        if (data.Length < 8)
        {
            return retVal;
        }

        if (data[data.Length - 1] != ExtTag1 || data[data.Length - 2] != ExtTag2 || data[data.Length - 3] != ExtTag3 || data[data.Length - 4] != ExtTag4)
        {
            return retVal;
        }

        System.IO.MemoryStream ms = new System.IO.MemoryStream(data);
        byte[] extStrLenDest = new byte[4];
        for (int i = 0; i < 4; ++i)
        {//最后8个字节中的前4个字节为扩展字符串长度
            extStrLenDest[i] = data[data.Length - 8 + i];
        }
        int destLen = System.BitConverter.ToInt32(extStrLenDest, 0);


        if (destLen == 0)
        {
            return retVal;
        }
        byte[] tempData = new byte[destLen];

        for (int i = 0; i < destLen; ++i)
        {//扩展字符串位于最后8个字节之前
            tempData[i] = data[data.Length - 8 - destLen + i];
        }

        return System.Text.Encoding.UTF8.GetString(tempData);
    }
}
