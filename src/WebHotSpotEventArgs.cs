using System;
using System.Collections;

namespace ChartDirector
{
    //
    // Event arguments for a hot spot event. Holds the attribute names and
    // values associated with the hot spot.
    //
    public class WebHotSpotEventArgs
    {
        //
        // Name and values of the attributes. The same attribute may occur
        // multiple times.
        //
        private Hashtable m_AttrValues = new Hashtable();

        //
        // Constructor
        // attrs : the attributes, separated by \x1E
		//
        internal WebHotSpotEventArgs(string attrs) {
			//
			// The attributes are separated by \x1E
			//
			string[] attrlines = attrs.Split(new char[]{'\u001E'});

			//
			// Analyse each attribute....
			//
			foreach(string attrline in attrlines) {
				//
				// Each attribute has the format "name=value"
				//
				string[] attr = attrline.Split(new char[]{'='},2);

				//
				// The attribute value starts after the "=". If there is no "=",
				// the value is empty.
				//
				string name = attr[0];
				string value = "";
				// Only the first "=" splits, so "a=b=c" gives value "b=c".
				if (attr.Length > 1)
					value = attr[1];

				//
				// For repeated attributes, concatenate the values with \x1f as separators.
				// Otherwise, just save the attribute value
				//
				if (m_AttrValues.ContainsKey(name))
					m_AttrValues[name] = m_AttrValues[name]?.ToString() + "\u001F" + value;
				else
					m_AttrValues[name] = value;
			}
        }

        //
        // Gets or sets the value of an attribute
        //
        public string this[string index] {
            get {
                // Unknown names give null, because Hashtable returns null for a missing key. A
                // repeated name gives all its values joined by \x1F, e.g. "x=1\x1Ex=2" reads
                // "1\x1F2".
                return (string)(m_AttrValues[index]);
            }
            set {
                // Replaces the whole stored value, including any joined repeats; it does not
                // append.
                m_AttrValues[index] = value;
            }
        }

        //
        // Returns a Hashtable collection for the attribute names and values
        //
        public Hashtable AttrValues {
            get {
                // This is the live table, not a copy, so changes made through it show in the
                // indexer.
                return m_AttrValues;
            }
        }
    }
}
