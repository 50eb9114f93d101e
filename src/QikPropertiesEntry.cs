/*
 * Holds one parsed line of the properties file together with the comment lines that came before
 * it, and turns it back into text. The owning file sets the key and value from the raw line and
 * attaches comments. On save it writes the comments first, one per line, then the key=value pair.
 * Changing Value of an entry that already has a value adds a history comment holding the old pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace LandeLio
{
    class QikPropertiesEntry
    {
        List<string> _comments;
        string _key;
        string _value;

        public QikPropertiesEntry()
        {
            _comments = new List<string>();
        }

        public void SetKeyAndValue(string line)
        {
            // Splits only at the first '=', so "a=b=c" gives key "a" and value "b=c". A line "abc"
            // with no '=' keeps a null value and is written back as "abc=".
            string[] keyAndVal = line.Split("=".ToCharArray(), 2);
            _key = keyAndVal[0];
            if(keyAndVal.Length == 2)
            {
                _value = keyAndVal[1];
            }
        }

        public void AddComment(string line)
        {
            _comments.Add(line);
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            foreach(string comment in _comments)
            {
                builder.Append(comment);
                builder.Append(System.Environment.NewLine);
            }
            // An empty key, which comes from a blank line, writes nothing here, and a null value
            // appends nothing after '='.
            if(_key != null && !(_key.Equals("")))
            {
                builder.Append(_key);
                builder.Append("=");
                builder.Append(_value);
            }
            return builder.ToString();
        }

        public string Key
        {
            get
            {
                return _key;
            }
            set
            {
                _key = value;
            }
        }

        /// <summary>
        /// This property tracks if there is a value that exists and the value that is getting replaced
        /// is different. If this the case, the previous value will be recorded in a comments
        /// </summary>
        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                // History is kept only when the old and new values are both non-empty and differ.
                // Replacing "h1" with "h2" on key "k" adds "#---H>k=h1", which on the next Load
                // becomes a comment above the same line.
                if (_value != null && !value.Equals("") &&
                    !_value.Equals("") && !value.Equals(_value))
                {
                    StringBuilder builder = new StringBuilder("#---H>");
                    builder.Append(_key);
                    builder.Append("=");
                    builder.Append(_value);
                    _comments.Add(builder.ToString());
                }
                // Setting regardless
                _value = value;
            }
        }
    }
}
