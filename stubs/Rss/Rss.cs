// Stand-in for the RSS library that SolraDex.RssNews uses (namespace Rss). No served package
// offers this API, so this small replacement reads real RSS 2.0 with System.Xml, with only the
// members its callers use. Serializable, since RssNews crosses the remoting boundary by value.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Xml;

namespace Rss
{
	[Serializable]
	public class RssFeed
	{
		private List<RssChannel> channels = new List<RssChannel>();

		public List<RssChannel> Channels
		{
			get { return this.channels; }
		}

		/// <summary>
		/// Sends the request and reads every channel of the RSS 2.0 document it answers.
		/// </summary>
		public static RssFeed Read(HttpWebRequest request)
		{
			XmlDocument document = new XmlDocument();
			document.XmlResolver = null;
			using (WebResponse response = request.GetResponse())
			using (System.IO.Stream stream = response.GetResponseStream())
			{
				document.Load(stream);
			}

			RssFeed feed = new RssFeed();
			foreach (XmlElement channelElement in document.SelectNodes("/rss/channel"))
			{
				RssChannel channel = new RssChannel();
				foreach (XmlElement itemElement in channelElement.SelectNodes("item"))
				{
					RssItem item = new RssItem();
					item.Title = ChildText(itemElement, "title");
					item.Description = ChildText(itemElement, "description");
					item.Link = ChildText(itemElement, "link");
					DateTimeOffset pubDate;
					if (DateTimeOffset.TryParse(ChildText(itemElement, "pubDate"), CultureInfo.InvariantCulture, DateTimeStyles.None, out pubDate))
					{
						item.PubDate = pubDate.LocalDateTime;
					}
					channel.Items.Add(item);
				}
				feed.channels.Add(channel);
			}
			return feed;
		}

		private static string ChildText(XmlElement element, string name)
		{
			XmlNode node = element.SelectSingleNode(name);
			return (node == null) ? "" : node.InnerText.Trim();
		}
	}

	[Serializable]
	public class RssChannel
	{
		private RssItemCollection items = new RssItemCollection();

		public RssItemCollection Items
		{
			get { return this.items; }
		}
	}

	[Serializable]
	public class RssItemCollection : List<RssItem>
	{
	}

	[Serializable]
	public class RssItem
	{
		public string Title { get; set; } = "";
		public string Description { get; set; } = "";
		public string Link { get; set; } = "";
		/// <summary>MinValue when the item has no readable pubDate.</summary>
		public DateTime PubDate { get; set; } = DateTime.MinValue;
	}
}
