using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace DordaTor
{
    /// <summary>
    /// A promotion read from its info file: the tap areas listed for one image size, and its image.
    /// </summary>
    public class Promotion
    {
        public class Event
        {
            // "close", a http or itms link, a market:// link, or another word
            public string Click;
            // "x,y,w,h" in image pixels from the top left
            public string BtnRect;
        }

        public List<Event> events = new List<Event>();
        public Texture2D texture;

        // Appended to market:// links
        public string ReferralURLParams { get; private set; }

        public static Promotion Create(string rawXML, string bundleID, string utm_source, string utm_medium, string utm_term, string utm_campaign, string resolution)
        {
            var promotion = new Promotion();
            var areas = XDocument.Parse(rawXML).Root.Elements("resolution")
                .Where(r => (string)r.Attribute("size") == resolution).Elements("event");
            foreach (var area in areas)
            {
                promotion.events.Add(new Event { Click = (string)area.Attribute("click"), BtnRect = (string)area.Attribute("rect") });
            }

            string utm = string.Format("utm_source={0}&utm_medium={1}&utm_term={2}&utm_campaign={3}",
                utm_source, utm_medium, utm_term, utm_campaign).Replace("{bundleID}", bundleID);
            promotion.ReferralURLParams = "&referrer=" + Uri.EscapeDataString(utm);
            return promotion;
        }
    }
}
