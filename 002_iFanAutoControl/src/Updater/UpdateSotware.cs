/*
 * Reads the project's release RSS feed and treats the first item's title and link as the latest
 * version and its download address. Any title that differs, case-insensitively, from the "Version"
 * app setting counts as new. Failures while loading or reading the feed return false.
 */
using System;
using System.Configuration;
using System.Xml;

namespace iFanAutoControl.Updater
{
	public class UpdateSotware
	{
		public String Version { get; set; }
		public String URL { get; set; }
		private String rssURI = "https://sourceforge.net/api/file/index/project-id/396614/mtime/desc/limit/20/rss";
		private XmlTextReader rssReader;
		private XmlDocument rssDoc;
		private XmlNode current_item;

		public UpdateSotware()
		{
			rssDoc = new XmlDocument();
		}

		public Boolean HasNewVersion()
		{
			XmlNode item_title;
			XmlNode item_url;

			try
			{
				rssReader = new XmlTextReader(rssURI);
				rssReader.DtdProcessing = DtdProcessing.Ignore;
				rssDoc.Load(rssReader);

				// Only the first item is kept; the loop exits after one pass.
				foreach (XmlNode node in rssDoc.SelectNodes("/rss/channel/item"))
				{
					current_item = node;
					break;
				}

				if (current_item != null)
				{
					// These paths start at the document root, so they select the first item's
					// title and link.
					item_title = current_item.SelectSingleNode("/rss/channel/item/title");
					item_url = current_item.SelectSingleNode("/rss/channel/item/link");

					Version = item_title.InnerText;
					URL = item_url.InnerText;

					return String.Compare(item_title.InnerText, ConfigurationManager.AppSettings["Version"], true) != 0;
				}

			}
			catch (Exception)
			{
			}

			return false;
		}
	}
}
