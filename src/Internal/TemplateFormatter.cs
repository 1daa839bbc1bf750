using System;
using System.Globalization;
using System.Text;

namespace ChartDirector.Internal
{
    /// <summary>
    /// Walks the {field} or {field|format} parts of a text template and puts values in them.
    /// </summary>
    internal class TemplateFormatter
    {
        private string m_template;
        private StringBuilder m_result;
        private int m_pos;
        private string m_field;
        private string m_format;
        private string m_fieldText;

        internal TemplateFormatter(string template, int start)
        {
            load(template, start);
        }

        /// <summary>
        /// Loads a template; fields are searched from the given position.
        /// </summary>
        internal void load(string template, int start)
        {
            m_template = template ?? "";
            m_result = new StringBuilder(m_template.Substring(0, Math.Min(start, m_template.Length)));
            m_pos = Math.Min(start, m_template.Length);
            m_field = null;
        }

        /// <summary>
        /// Moves to the next field and returns its name, or null when there are no more.
        /// </summary>
        internal string nextField()
        {
            flush();
            int open = m_template.IndexOf('{', m_pos);
            int close = (open < 0) ? -1 : m_template.IndexOf('}', open);
            if (close < 0)
            {
                m_result.Append(m_template.Substring(m_pos));
                m_pos = m_template.Length;
                return null;
            }
            m_result.Append(m_template, m_pos, open - m_pos);
            m_fieldText = m_template.Substring(open, close - open + 1);
            string inner = m_fieldText.Substring(1, m_fieldText.Length - 2);
            int bar = inner.IndexOf('|');
            m_field = ((bar < 0) ? inner : inner.Substring(0, bar)).Trim();
            m_format = (bar < 0) ? null : inner.Substring(bar + 1);
            m_pos = close + 1;
            return m_field;
        }

        /// <summary>
        /// The format part of the current field, or null.
        /// </summary>
        internal string getFormat()
        {
            return m_format;
        }

        /// <summary>
        /// Puts the text in place of the current field.
        /// </summary>
        internal void setFieldText(string text)
        {
            if (m_field != null)
                m_fieldText = text;
            flush();
        }

        /// <summary>
        /// The template with its fields filled in; fields that got no text stay as they were.
        /// </summary>
        internal string getResult(NumberFormatter formatter)
        {
            while (nextField() != null)
                ;
            return m_result.ToString();
        }

        private void flush()
        {
            if (m_field != null)
                m_result.Append(m_fieldText);
            m_field = null;
        }
    }

    /// <summary>
    /// Formats numbers for templates. A format of digits gives that many decimals; any other
    /// format is a .NET numeric format; none gives up to 10 significant digits.
    /// </summary>
    internal class NumberFormatter
    {
        internal string format(string format, double v)
        {
            int decimals;
            if (string.IsNullOrEmpty(format))
                return v.ToString("G10", CultureInfo.InvariantCulture);
            if (int.TryParse(format, NumberStyles.None, CultureInfo.InvariantCulture, out decimals))
                return v.ToString("F" + Math.Min(decimals, 15), CultureInfo.InvariantCulture);
            return v.ToString(format, CultureInfo.InvariantCulture);
        }
    }
}
