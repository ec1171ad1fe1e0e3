/*
 * Page-removal method that removes pages named in a page-specification string, together with a
 * Step value. Both are written as plain child elements and read back through SettingsLoader.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using CECommon;
using CECommon.Interfaces;
using CECommon.Settings;

namespace EvtaNo.Settings
{
    [Serializable]
    public class PageRemovalTypeFixed : ActivityProcessType
    {
        public PageRemovalTypeFixed()
        {
            // Defaults to page "1" with a step of 1.
            PagesToRemove = "1";
            Step = 1;
        }

        public string PagesToRemove { get; set; }
        public int Step { get; set; }

        public override XmlElement SaveToXml(XmlDocument xml)
        {
            XmlElement xmlRlt = base.SaveToXml(xml);

            var xnPagesToRemove = xml.CreateElement("PagesToRemove");
            xnPagesToRemove.InnerText = PagesToRemove;
            xmlRlt.AppendChild(xnPagesToRemove);

            var xnStep = xml.CreateElement("Step");
            xnStep.InnerText = Step.ToString();
            xmlRlt.AppendChild(xnStep);


            return xmlRlt;
        }

        public override ActivityProcessType LoadFromXml(XmlNode xnMain, bool optional)
        {
            base.LoadFromXml(xnMain, optional);

            PagesToRemove = SettingsLoader.LoadString(xnMain, "PagesToRemove", optional);
            Step = SettingsLoader.LoadInteger(xnMain, "Step", optional);

            return this;
        }

        public override List<ValidateResult> Validate()
        {
            var results = new List<ValidateResult>();

            // An empty or whitespace string gets its own message. It can also fail the trial parse
            // below, which adds a second message.
            if (string.IsNullOrWhiteSpace(PagesToRemove))
            {
                results.Add(new ValidateResult("Page to remove string cannot be empty"));
            }

            // Validity is tested by a trial call to ProcessPagesGenerator with fixed arguments.
            // Any exception marks the string invalid, and the generated pages are discarded.
            try
            {
                ProcessPagesGenerator.GenerateProcessPages(PagesToRemove, 10, 1);
            }
            catch (Exception)
            {
                results.Add(new ValidateResult("Pages to remove string is not valid"));
            }


            return results;
        }
    }
}
