/*
 * Shared helpers: random numbers from one static generator, a float clamp, a numeric local
 * timestamp, lowercase MD5 hex, URL query parsing into a Hashtable, and Unity colours built from
 * HSV, 0-255 channels or a packed ARGB value. Every random method draws from the same generator,
 * so calling Initialize reseeds them all at once. The packed ARGB overload works by unpacking its
 * channels and passing them to the 0-255 overload.
 */
using System;
using System.Collections;
using UnityEngine;

namespace FY
{
}

namespace TELRELIN
{
    /// <summary>
    /// 共通ユーティリティ
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// Seeded by default until Initialize replaces it with one seeded from
        /// Environment.TickCount.
        /// </summary>
        private static System.Random m_Random = new System.Random();

        public static void Initialize()
        {
            m_Random = new System.Random(Environment.TickCount);
        }

        // 0以上の乱数
        public static int GetRandomInt()
        {
            return m_Random.Next();
        }

        // 0 ～ max-1
        public static int GetRandomInt(int max)
        {
            // A zero or negative max returns 0 instead of reaching Random.Next, which throws on a
            // negative bound.
            return max <= 0 ? 0 : m_Random.Next(max);
        }

        // min ～ max (maxを含む)
        public static int GetRandomInt(int min, int max)
        {
            // Random.Next excludes its upper bound, hence max + 1; reversed bounds return min.
            return max < min ? min : m_Random.Next(min, max + 1);
        }

        public static float GetRandomFloat(float min, float max)
        {
            // NextDouble is below 1, so the result lies in [min, max) for min < max.
            return min + (float)m_Random.NextDouble() * (max - min);
        }

        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        // 注文番号用の時刻 (yyyyMMddHHmmssfff)
        public static long BigTime()
        {
            // The 17-digit string fits in a long, whose limit has 19 digits; it is built from
            // local time.
            return long.Parse(DateTime.Now.ToString("yyyyMMddHHmmssfff"));
        }

        public static string MD5(byte[] data)
        {
            byte[] hash = System.Security.Cryptography.MD5.HashData(data);
            // Gives 32 lowercase hex characters with the dashes removed.
            return BitConverter.ToString(hash).Replace("-", "").ToLower();
        }

        // "a=1&b=2" を Hashtable に
        public static Hashtable ParseQuery(string query)
        {
            Hashtable table = new Hashtable();
            if (string.IsNullOrEmpty(query))
                return table;
            // A leading '?' or '#' is stripped; empty pairs are skipped, a key without '=' maps to
            // an empty string, and a repeated key keeps its last value.
            foreach (string pair in query.TrimStart('?', '#').Split('&'))
            {
                if (pair.Length == 0)
                    continue;
                int index = pair.IndexOf('=');
                string key = Uri.UnescapeDataString(index < 0 ? pair : pair.Substring(0, index));
                // '+' becomes a space only in values, not in keys.
                table[key] = index < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(index + 1).Replace('+', ' '));
            }
            return table;
        }

        // HSV (h: 0～360, s, v, a: 0～1)
        public static Color NewColor(float h, float s, float v, float a)
        {
            // Hue is wrapped into [0, 6) sectors; e.g. h = -30 gives 330 / 60 = 5.5, sector 5 with
            // f = 0.5, which reaches the default case (v, p, q).
            h = ((h % 360f) + 360f) % 360f / 60f;
            int i = (int)h;
            float f = h - i;
            float p = v * (1f - s), q = v * (1f - s * f), t = v * (1f - s * (1f - f));
            switch (i)
            {
                case 0: return new Color(v, t, p, a);
                case 1: return new Color(q, v, p, a);
                case 2: return new Color(p, v, t, a);
                case 3: return new Color(p, q, v, a);
                case 4: return new Color(t, p, v, a);
                default: return new Color(v, p, q, a);
            }
        }

        // RGBA (0～255)
        public static Color NewColor(int r, int g, int b, int a)
        {
            return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
        }

        // 0xAARRGGBB
        public static Color NewColor(uint argb)
        {
            // E.g. 0x80FF0000 gives r 255, g 0, b 0, a 128, that is Color(1, 0, 0, about 0.502).
            return NewColor((int)((argb >> 16) & 0xFF), (int)((argb >> 8) & 0xFF), (int)(argb & 0xFF), (int)((argb >> 24) & 0xFF));
        }
    }
}
