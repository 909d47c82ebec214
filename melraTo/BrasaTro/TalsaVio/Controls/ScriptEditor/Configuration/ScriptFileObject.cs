/*
 * Wraps one FileObject together with a Save flag and also acts as a TypeConverter between itself
 * and FileObject. File holds the wrapped object, and Name and Count both read from it, so File
 * should be set before Name is read. ConvertFrom stores the incoming FileObject in this instance's
 * File, while ConvertTo reads File from the ScriptFileObject passed in. The converter instance
 * therefore carries state from one conversion call to the next.
 */
using System;
using System.ComponentModel;

namespace BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration
{
    [Serializable]
    public class ScriptFileObject : TypeConverter
    {
        private FileObject _file;
        public ScriptFileObject()
        {
        }

        public FileObject File
        {
            get { return _file; }
            set { _file = value; }
        }

        private bool _bSave;
        public bool Save
        {
            get { return _bSave; }
            set { _bSave = value; }
        }

        public string Name
        {
            // There is no null check here, so File must be set before Name is read.
            get { return File.Name; }
        }

        /// <summary>
        /// The number of files wrapped: 1 once File is set, else 0.
        /// </summary>
        public int Count
        {
            get { return File == null ? 0 : 1; }
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(FileObject))
                return true;
            return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(FileObject))
                return true;
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // Besides returning the same FileObject, this call stores it in File, so Name and
            // Count on this converter then reflect the last value converted.
            if (value is FileObject)
            {
                FileObject d = (FileObject)value;
                File = d;
                return d;
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(FileObject))
            {
                // value must be a ScriptFileObject or the cast throws; its File is returned as is
                // and may be null.
                return ((ScriptFileObject)value).File;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
