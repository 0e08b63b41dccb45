using System.Xml;
using System.Collections;

namespace SCLFileGenerator
{
    public class XmlUtils
    {
        /// <summary>
        /// Search in the node sourceElement the child element specified in the array elementsToFind (by priority order)
        /// </summary>
        /// <param name="sourceElement">in - element to look for children elements in</param>
        /// <param name="elementsToFind">in - elements to look for (by priority)</param>
        /// <param name="NSManager">in- namespace manager</param>
        /// <param name="sNS">in - namespace</param>
        /// <returns>the corresponding element or null</returns>
        static internal XmlElement GetElement(
            ref XmlElement sourceElement,
            ref string[] elementsToFind,
            ref XmlNamespaceManager NSManager,
            ref string sNS)
        {
            XmlElement eElement = null;
            IEnumerator ienum = null;
            string sPath = null;

            if ((sourceElement != null) && (elementsToFind != null) && (NSManager != null))
            {
                ienum = elementsToFind.GetEnumerator();
                ienum.Reset();
                while (ienum.MoveNext())
                {
                    // The namespace string is prefixed as given to each candidate and the result
                    // is used as an XPath, so any separator must already be in sNS.
                    sPath = sNS + (string)ienum.Current;
                    // The cast throws if the path selects a node that is not an element, such as
                    // an attribute.
                    eElement = (XmlElement)sourceElement.SelectSingleNode(sPath, NSManager);

                    // When nothing matches, eElement keeps the null from the last miss, so the method
                    // returns null.
                    if (eElement != null)
                        break;
                }
            }

            return eElement;
        }

    }
}
