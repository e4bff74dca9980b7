// Stands in for UnityEngine.JsonUtility: JSON over the serialized fields (public or [SerializeField]) of a class or struct.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine.Serialization;

namespace UnityEngine
{
    // Enums are written as numbers (names are read too); object references as {"instanceID":n}
    // and not read back; a ScriptableObject field is created and filled from its nested object.
    // Rect is {"x","y","width","height"}; AnimationCurve is
    // {"m_Curve":[{"time","value","inSlope","outSlope"}],"m_PreInfinity","m_PostInfinity"}.
    public static class JsonUtility
    {
        const int kMaxDepth = 10;

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            // On an empty string this stub gives a default instance for a struct, where Unity
            // gives null. Unity also throws ArgumentException for an abstract type, which this
            // stub does not check.
            if (string.IsNullOrEmpty(json))
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            using (JsonDocument lDocument = Parse(json))
            {
                object lTarget = ObjectCopier.New(type);
                ReadObject(lDocument.RootElement, lTarget, 0);
                return lTarget;
            }
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json))
                return;
            // A null target fails inside ReadObject here, where Unity throws
            // ArgumentNullException. Engine types other than MonoBehaviour and ScriptableObject
            // are overwritten too, which Unity refuses outside the Editor.
            using (JsonDocument lDocument = Parse(json))
                ReadObject(lDocument.RootElement, objectToOverwrite, 0);
        }

        static JsonDocument Parse(string pJson)
        {
            try
            {
                return JsonDocument.Parse(pJson, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            }
            catch (JsonException lException)
            {
                throw new ArgumentException("JSON parse error: " + lException.Message);
            }
        }

        static FieldInfo[] Fields(Type pType)
        {
            FieldInfo[] lFields = ObjectCopier.SerializedFields(pType);
            if (!typeof(Object).IsAssignableFrom(pType))
                return lFields;
            return Array.FindAll(lFields, f => !ObjectCopier.IsEngineField(f));
        }

        static void ReadObject(JsonElement pElement, object pTarget, int pDepth)
        {
            if (pElement.ValueKind != JsonValueKind.Object)
                throw new ArgumentException("JSON must represent an object type.");
            foreach (FieldInfo lField in Fields(pTarget.GetType()))
            {
                JsonElement lValue;
                if (Find(pElement, lField, out lValue))
                    lField.SetValue(pTarget, ReadValue(lValue, lField.FieldType, lField.GetValue(pTarget), pDepth + 1));
            }
        }

        static bool Find(JsonElement pElement, FieldInfo pField, out JsonElement pValue)
        {
            if (pElement.TryGetProperty(pField.Name, out pValue))
                return true;
            foreach (FormerlySerializedAsAttribute lOld in pField.GetCustomAttributes(typeof(FormerlySerializedAsAttribute), false))
                if (pElement.TryGetProperty(lOld.oldName, out pValue))
                    return true;
            return false;
        }

        static object ReadValue(JsonElement e, Type t, object pExisting, int pDepth)
        {
            if (e.ValueKind == JsonValueKind.Null)
                return t.IsValueType ? pExisting : ObjectCopier.DefaultFor(t, 0);
            if (t == typeof(string))
                return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t == typeof(bool))
                return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0) || (e.ValueKind == JsonValueKind.String && e.GetString().ToLowerInvariant() == "true");
            if (t.IsEnum)
            {
                if (e.ValueKind == JsonValueKind.String)
                    return Enum.Parse(t, e.GetString(), true);
                return Enum.ToObject(t, e.GetInt64());
            }
            if (t.IsPrimitive)
                return ReadNumber(e, t);
            if (t == typeof(Rect))
                return new Rect(Number(e, "x"), Number(e, "y"), Number(e, "width"), Number(e, "height"));
            if (t == typeof(AnimationCurve))
                return ReadCurve(e);
            if (t.IsArray || ObjectCopier.IsList(t))
            {
                Type lElement = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                IList lItems = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(lElement));
                if (e.ValueKind == JsonValueKind.Array)
                    foreach (JsonElement lItem in e.EnumerateArray())
                        lItems.Add(ReadValue(lItem, lElement, null, pDepth + 1));
                if (!t.IsArray)
                    return lItems;
                Array lArray = Array.CreateInstance(lElement, lItems.Count);
                lItems.CopyTo(lArray, 0);
                return lArray;
            }
            // Unity keeps ScriptableObject fields as instanceID references and never creates one
            // from JSON. This stub fills the existing asset, or creates a new one, from any nested
            // object that has no instanceID.
            if (typeof(ScriptableObject).IsAssignableFrom(t))
            {
                if (e.ValueKind != JsonValueKind.Object || e.TryGetProperty("instanceID", out _))
                    return pExisting;
                ScriptableObject lAsset = pExisting as ScriptableObject;
                if (lAsset != null)
                {
                    ReadObject(e, lAsset, pDepth);
                    return lAsset;
                }
                return ScriptableObject.Create(t, a => ReadObject(e, a, pDepth));
            }
            if (typeof(Object).IsAssignableFrom(t))
                return pExisting;
            if (e.ValueKind == JsonValueKind.Object && pDepth < kMaxDepth && ObjectCopier.IsSerializableType(t))
            {
                object lTarget = pExisting ?? ObjectCopier.New(t);
                ReadObject(e, lTarget, pDepth);
                return lTarget;
            }
            return pExisting;
        }

        static object ReadNumber(JsonElement e, Type t)
        {
            if (t == typeof(char))
                return e.ValueKind == JsonValueKind.String ? (object)(e.GetString() + "\0")[0] : (char)e.GetInt32();
            double lValue;
            long lWhole;
            if (e.ValueKind == JsonValueKind.String)
                lValue = double.Parse(e.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture);
            else if (t != typeof(float) && t != typeof(double) && e.TryGetInt64(out lWhole))
                return Convert.ChangeType(lWhole, t, CultureInfo.InvariantCulture);
            else
                lValue = e.GetDouble();
            if (t == typeof(float))
                return (float)lValue;
            if (t == typeof(double))
                return lValue;
            return Convert.ChangeType(Math.Truncate(lValue), t, CultureInfo.InvariantCulture);
        }

        static float Number(JsonElement pObject, string pName)
        {
            JsonElement lValue;
            return pObject.ValueKind == JsonValueKind.Object && pObject.TryGetProperty(pName, out lValue) ? (float)ReadNumber(lValue, typeof(float)) : 0f;
        }

        static AnimationCurve ReadCurve(JsonElement e)
        {
            AnimationCurve lCurve = new AnimationCurve();
            JsonElement lValue;
            if (e.ValueKind != JsonValueKind.Object)
                return lCurve;
            if (e.TryGetProperty("m_Curve", out lValue) && lValue.ValueKind == JsonValueKind.Array)
            {
                System.Collections.Generic.List<Keyframe> lKeys = new System.Collections.Generic.List<Keyframe>();
                foreach (JsonElement lKey in lValue.EnumerateArray())
                    lKeys.Add(new Keyframe(Number(lKey, "time"), Number(lKey, "value"), Number(lKey, "inSlope"), Number(lKey, "outSlope")));
                lCurve.keys = lKeys.ToArray();
            }
            if (e.TryGetProperty("m_PreInfinity", out lValue))
                lCurve.m_PreInfinity = (int)ReadNumber(lValue, typeof(int));
            if (e.TryGetProperty("m_PostInfinity", out lValue))
                lCurve.m_PostInfinity = (int)ReadNumber(lValue, typeof(int));
            return lCurve;
        }

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
                return "";
            using (MemoryStream lStream = new MemoryStream())
            {
                JsonWriterOptions lOptions = new JsonWriterOptions { Indented = prettyPrint, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
                using (Utf8JsonWriter lWriter = new Utf8JsonWriter(lStream, lOptions))
                {
                    // Any Object is written here. Unity throws an ArgumentException for engine
                    // types other than MonoBehaviour and ScriptableObject.
                    if (obj is Object || ObjectCopier.IsSerializableType(obj.GetType()) && !obj.GetType().IsPrimitive && !(obj is string))
                        WriteObject(lWriter, obj, 0);
                    else
                    {
                        lWriter.WriteStartObject();
                        lWriter.WriteEndObject();
                    }
                }
                return System.Text.Encoding.UTF8.GetString(lStream.ToArray());
            }
        }

        static void WriteObject(Utf8JsonWriter w, object pValue, int pDepth)
        {
            w.WriteStartObject();
            foreach (FieldInfo lField in Fields(pValue.GetType()))
            {
                w.WritePropertyName(lField.Name);
                WriteValue(w, lField.GetValue(pValue), lField.FieldType, pDepth + 1);
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object v, Type t, int pDepth)
        {
            if (v == null && !typeof(Object).IsAssignableFrom(t))
                v = pDepth < kMaxDepth ? ObjectCopier.DefaultFor(t, 0) : null;
            if (v is Object || (v == null && typeof(Object).IsAssignableFrom(t)))
            {
                Object lObject = v as Object;
                w.WriteStartObject();
                w.WriteNumber("instanceID", lObject == null ? 0 : lObject.GetInstanceID());
                w.WriteEndObject();
            }
            else if (v == null)
                w.WriteNullValue();
            else if (v is string)
                w.WriteStringValue((string)v);
            else if (v is bool)
                w.WriteBooleanValue((bool)v);
            else if (v is Enum)
                w.WriteNumberValue(Convert.ToInt64(v, CultureInfo.InvariantCulture));
            else if (v is float)
                WriteFloat(w, (float)v);
            else if (v is double)
                WriteFloat(w, (double)v);
            else if (v is char)
                w.WriteStringValue(v.ToString());
            else if (v.GetType().IsPrimitive)
                w.WriteRawValue(Convert.ToString(v, CultureInfo.InvariantCulture));
            else if (v is Rect)
            {
                Rect lRect = (Rect)v;
                w.WriteStartObject();
                WriteFloat(w, "x", lRect.x);
                WriteFloat(w, "y", lRect.y);
                WriteFloat(w, "width", lRect.width);
                WriteFloat(w, "height", lRect.height);
                w.WriteEndObject();
            }
            else if (v is AnimationCurve)
                WriteCurve(w, (AnimationCurve)v);
            else if (v is IList)
            {
                Type lElement = t.IsArray ? t.GetElementType() : t.IsGenericType ? t.GetGenericArguments()[0] : typeof(object);
                w.WriteStartArray();
                foreach (object lItem in (IList)v)
                    WriteValue(w, lItem, lElement, pDepth + 1);
                w.WriteEndArray();
            }
            else if (pDepth < kMaxDepth)
                WriteObject(w, v, pDepth);
            else
                w.WriteNullValue();
        }

        static void WriteCurve(Utf8JsonWriter w, AnimationCurve pCurve)
        {
            w.WriteStartObject();
            w.WriteStartArray("m_Curve");
            foreach (Keyframe lKey in pCurve.m_Curve)
            {
                w.WriteStartObject();
                WriteFloat(w, "time", lKey.time);
                WriteFloat(w, "value", lKey.value);
                WriteFloat(w, "inSlope", lKey.inTangent);
                WriteFloat(w, "outSlope", lKey.outTangent);
                w.WriteEndObject();
            }
            w.WriteEndArray();
            w.WriteNumber("m_PreInfinity", pCurve.m_PreInfinity);
            w.WriteNumber("m_PostInfinity", pCurve.m_PostInfinity);
            w.WriteEndObject();
        }

        static void WriteFloat(Utf8JsonWriter w, string pName, float pValue)
        {
            w.WritePropertyName(pName);
            WriteFloat(w, pValue);
        }

        // JSON has no infinity or NaN: those are written as strings, which ReadNumber accepts.
        static void WriteFloat(Utf8JsonWriter w, float pValue)
        {
            if (float.IsNaN(pValue) || float.IsInfinity(pValue))
                w.WriteStringValue(pValue.ToString(CultureInfo.InvariantCulture));
            else
                w.WriteRawValue(pValue.ToString("R", CultureInfo.InvariantCulture));
        }

        static void WriteFloat(Utf8JsonWriter w, double pValue)
        {
            if (double.IsNaN(pValue) || double.IsInfinity(pValue))
                w.WriteStringValue(pValue.ToString(CultureInfo.InvariantCulture));
            else
                w.WriteNumberValue(pValue);
        }
    }
}
