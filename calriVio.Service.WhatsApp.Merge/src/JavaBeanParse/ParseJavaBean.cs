using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace calriVio.Service.WhatsApp.JavaBeanParse
{
    /// <summary>
    /// The first object of a Java serialization stream. data is a byte array for a serialized
    /// byte[], the list of strings for a serialized list of strings, and for another object the
    /// first byte array among its fields.
    /// </summary>
    public class JavaBean
    {
        public object data;
    }

    /// <summary>
    /// Reads a Java serialization stream (java.io.ObjectOutputStream, protocol version 2):
    /// strings, arrays, enums, objects with their fields and the data their writeObject adds.
    /// </summary>
    public class ParseJavaBean
    {
        class JavaClass
        {
            public string Name;
            public byte Flags;
            public List<(char Type, string Name)> Fields = new List<(char, string)>();
            public JavaClass Super;
        }

        class JavaObject
        {
            public List<object> Values = new List<object>();
            public List<object> Written = new List<object>();
        }

        readonly BinaryReader _reader;
        readonly List<object> _handles = new List<object>();

        public ParseJavaBean(byte[] javaSerialized)
        {
            _reader = new BinaryReader(new MemoryStream(javaSerialized));
        }

        public JavaBean execute()
        {
            if (ReadUShort() != 0xACED || ReadUShort() != 5)
            {
                throw new InvalidDataException("not a Java serialization stream");
            }
            object content = ReadContent();
            if (content is JavaObject obj)
            {
                var written = obj.Written.Where(w => !(w is byte[])).ToList();
                if (written.Count > 0 && written.All(w => w is string))
                {
                    return new JavaBean() { data = written.Cast<string>().ToList() };
                }
                return new JavaBean() { data = obj.Values.OfType<byte[]>().FirstOrDefault() };
            }
            return new JavaBean() { data = content };
        }

        object ReadContent()
        {
            byte tc = _reader.ReadByte();
            switch (tc)
            {
                case 0x70: // TC_NULL
                    return null;
                case 0x71: // TC_REFERENCE
                    return _handles[ReadInt() - 0x7E0000];
                case 0x72: // TC_CLASSDESC
                case 0x7D: // TC_PROXYCLASSDESC
                    return ReadClassDesc(tc);
                case 0x74: // TC_STRING
                    return NewHandle(ReadUtf(ReadUShort()));
                case 0x7C: // TC_LONGSTRING
                    return NewHandle(ReadUtf(checked((int)ReadLong())));
                case 0x76: // TC_CLASS
                    return NewHandle(ReadContent());
                case 0x7E: // TC_ENUM
                    ReadContent();
                    int enumHandle = _handles.Count;
                    NewHandle(null);
                    return _handles[enumHandle] = ReadContent();
                case 0x75: // TC_ARRAY
                    return ReadArray((JavaClass)ReadContent());
                case 0x73: // TC_OBJECT
                    return ReadObject((JavaClass)ReadContent());
                case 0x77: // TC_BLOCKDATA
                    return _reader.ReadBytes(_reader.ReadByte());
                case 0x7A: // TC_BLOCKDATALONG
                    return _reader.ReadBytes(ReadInt());
                case 0x79: // TC_RESET
                    _handles.Clear();
                    return ReadContent();
                default:
                    throw new InvalidDataException("unknown type code 0x" + tc.ToString("X2"));
            }
        }

        JavaClass ReadClassDesc(byte tc)
        {
            var javaClass = new JavaClass();
            if (tc == 0x7D)
            {
                NewHandle(javaClass);
                int count = ReadInt();
                for (int i = 0; i < count; i++)
                {
                    ReadUtf(ReadUShort());
                }
            }
            else
            {
                javaClass.Name = ReadUtf(ReadUShort());
                ReadLong();
                NewHandle(javaClass);
                javaClass.Flags = _reader.ReadByte();
                int count = ReadUShort();
                for (int i = 0; i < count; i++)
                {
                    char type = (char)_reader.ReadByte();
                    string name = ReadUtf(ReadUShort());
                    if (type == 'L' || type == '[')
                    {
                        ReadContent();
                    }
                    javaClass.Fields.Add((type, name));
                }
            }
            ReadAnnotation(null);
            javaClass.Super = (JavaClass)ReadContent();
            return javaClass;
        }

        object ReadArray(JavaClass javaClass)
        {
            int handle = _handles.Count;
            NewHandle(null);
            int size = ReadInt();
            char type = javaClass.Name[1];
            if (type == 'B')
            {
                return _handles[handle] = _reader.ReadBytes(size);
            }
            var values = new object[size];
            _handles[handle] = values;
            for (int i = 0; i < size; i++)
            {
                values[i] = ReadValue(type);
            }
            return values;
        }

        object ReadObject(JavaClass javaClass)
        {
            var obj = new JavaObject();
            NewHandle(obj);
            var hierarchy = new List<JavaClass>();
            for (var c = javaClass; c != null; c = c.Super)
            {
                hierarchy.Insert(0, c);
            }
            foreach (var c in hierarchy)
            {
                bool externalizable = (c.Flags & 0x04) != 0;
                if (!externalizable)
                {
                    foreach (var field in c.Fields)
                    {
                        obj.Values.Add(ReadValue(field.Type));
                    }
                }
                if (externalizable || (c.Flags & 0x01) != 0)
                {
                    ReadAnnotation(obj.Written);
                }
            }
            return obj;
        }

        void ReadAnnotation(List<object> into)
        {
            while (PeekByte() != 0x78)
            {
                object content = ReadContent();
                into?.Add(content);
            }
            _reader.ReadByte();
        }

        object ReadValue(char type)
        {
            switch (type)
            {
                case 'B': return _reader.ReadSByte();
                case 'C': return (char)ReadUShort();
                case 'D': return BitConverter.Int64BitsToDouble(ReadLong());
                case 'F': return BitConverter.Int32BitsToSingle(ReadInt());
                case 'I': return ReadInt();
                case 'J': return ReadLong();
                case 'S': return (short)ReadUShort();
                case 'Z': return _reader.ReadByte() != 0;
                default: return ReadContent();
            }
        }

        object NewHandle(object value)
        {
            _handles.Add(value);
            return value;
        }

        string ReadUtf(int length)
        {
            // Java's modified UTF-8 differs from UTF-8 only for NUL and characters beyond the BMP.
            return Encoding.UTF8.GetString(_reader.ReadBytes(length));
        }

        int PeekByte()
        {
            int value = _reader.BaseStream.ReadByte();
            _reader.BaseStream.Position--;
            return value;
        }

        int ReadUShort() => (_reader.ReadByte() << 8) | _reader.ReadByte();

        int ReadInt() => (ReadUShort() << 16) | ReadUShort();

        long ReadLong() => ((long)ReadInt() << 32) | (uint)ReadInt();
    }
}
