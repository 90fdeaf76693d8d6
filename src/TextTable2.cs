using System.Collections.Generic;

namespace Holders {
	/// <summary>
	/// Holds one table of numbered interface texts, filled once in the constructor.
	/// </summary>
	internal class TextTable2 : ITextTable {
		public Dictionary<int, string> Textos {
			get; set; 
		}
		/// <summary>
		/// Fills the table with 59 pairs and then hands it on; nothing is added after the hand-off
		/// below.
		/// </summary>
		internal TextTable2() {
			TextTable2 table = this;
			Dictionary<int, string> texts = new Dictionary<int, string>();
			// Key arguments rise by 4 from 5876 to 6108, so 5876 + 4 × 58 = 6108 gives 59 entries.
			// A new entry that keeps the pattern would take 6112.
			HistoryCatalog.Add(texts, KeyFactory.Get(5876), Messages.Get(14406));
			HistoryCatalog.Add(texts, KeyFactory.Get(5880), Messages.Get(14834));
			HistoryCatalog.Add(texts, KeyFactory.Get(5884), Messages.Get(14927));
			HistoryCatalog.Add(texts, KeyFactory.Get(5888), Messages.Get(14952));
			HistoryCatalog.Add(texts, KeyFactory.Get(5892), Messages.Get(14979));
			HistoryCatalog.Add(texts, KeyFactory.Get(5896), Messages.Get(15006));
			HistoryCatalog.Add(texts, KeyFactory.Get(5900), Messages.Get(16032));
			HistoryCatalog.Add(texts, KeyFactory.Get(5904), Messages.Get(16065));
			HistoryCatalog.Add(texts, KeyFactory.Get(5908), Messages.Get(16197));
			HistoryCatalog.Add(texts, KeyFactory.Get(5912), Messages.Get(16032));
			HistoryCatalog.Add(texts, KeyFactory.Get(5916), Messages.Get(16226));
			HistoryCatalog.Add(texts, KeyFactory.Get(5920), Messages.Get(16239));
			HistoryCatalog.Add(texts, KeyFactory.Get(5924), Messages.Get(16288));
			HistoryCatalog.Add(texts, KeyFactory.Get(5928), Messages.Get(16355));
			HistoryCatalog.Add(texts, KeyFactory.Get(5932), Messages.Get(16398));
			HistoryCatalog.Add(texts, KeyFactory.Get(5936), Messages.Get(16461));
			HistoryCatalog.Add(texts, KeyFactory.Get(5940), Messages.Get(16697));
			HistoryCatalog.Add(texts, KeyFactory.Get(5944), Messages.Get(16794));
			HistoryCatalog.Add(texts, KeyFactory.Get(5948), Messages.Get(17106));
			HistoryCatalog.Add(texts, KeyFactory.Get(5952), Messages.Get(17143));
			HistoryCatalog.Add(texts, KeyFactory.Get(5956), Messages.Get(17283));
			HistoryCatalog.Add(texts, KeyFactory.Get(5960), Messages.Get(17314));
			HistoryCatalog.Add(texts, KeyFactory.Get(5964), Messages.Get(17363));
			HistoryCatalog.Add(texts, KeyFactory.Get(5968), Messages.Get(17374));
			HistoryCatalog.Add(texts, KeyFactory.Get(5972), Messages.Get(17389));
			HistoryCatalog.Add(texts, KeyFactory.Get(5976), Messages.Get(17442));
			HistoryCatalog.Add(texts, KeyFactory.Get(5980), Messages.Get(17503));
			HistoryCatalog.Add(texts, KeyFactory.Get(5984), Messages.Get(17572));
			HistoryCatalog.Add(texts, KeyFactory.Get(5988), Messages.Get(17657));
			HistoryCatalog.Add(texts, KeyFactory.Get(5992), Messages.Get(17835));
			HistoryCatalog.Add(texts, KeyFactory.Get(5996), Messages.Get(13963));
			HistoryCatalog.Add(texts, KeyFactory.Get(6000), Messages.Get(17979));
			HistoryCatalog.Add(texts, KeyFactory.Get(6004), Messages.Get(17990));
			HistoryCatalog.Add(texts, KeyFactory.Get(6008), Messages.Get(18027));
			HistoryCatalog.Add(texts, KeyFactory.Get(6012), Messages.Get(18074));
			HistoryCatalog.Add(texts, KeyFactory.Get(6016), Messages.Get(16226));
			HistoryCatalog.Add(texts, KeyFactory.Get(6020), Messages.Get(18079));
			HistoryCatalog.Add(texts, KeyFactory.Get(6024), Messages.Get(18124));
			HistoryCatalog.Add(texts, KeyFactory.Get(6028), Messages.Get(18149));
			HistoryCatalog.Add(texts, KeyFactory.Get(6032), Messages.Get(18188));
			HistoryCatalog.Add(texts, KeyFactory.Get(6036), Messages.Get(18279));
			HistoryCatalog.Add(texts, KeyFactory.Get(6040), Messages.Get(18340));
			HistoryCatalog.Add(texts, KeyFactory.Get(6044), Messages.Get(18417));
			HistoryCatalog.Add(texts, KeyFactory.Get(6048), Messages.Get(18432));
			HistoryCatalog.Add(texts, KeyFactory.Get(6052), Messages.Get(18580));
			HistoryCatalog.Add(texts, KeyFactory.Get(6056), Messages.Get(18826));
			HistoryCatalog.Add(texts, KeyFactory.Get(6060), Messages.Get(18841));
			HistoryCatalog.Add(texts, KeyFactory.Get(6064), Messages.Get(14979));
			HistoryCatalog.Add(texts, KeyFactory.Get(6068), Messages.Get(19247));
			HistoryCatalog.Add(texts, KeyFactory.Get(6072), Messages.Get(17363));
			HistoryCatalog.Add(texts, KeyFactory.Get(6076), Messages.Get(19387));
			HistoryCatalog.Add(texts, KeyFactory.Get(6080), Messages.Get(19452));
			HistoryCatalog.Add(texts, KeyFactory.Get(6084), Messages.Get(19525));
			HistoryCatalog.Add(texts, KeyFactory.Get(6088), Messages.Get(20167));
			HistoryCatalog.Add(texts, KeyFactory.Get(6092), Messages.Get(20210));
			HistoryCatalog.Add(texts, KeyFactory.Get(6096), Messages.Get(20327));
			HistoryCatalog.Add(texts, KeyFactory.Get(6100), Messages.Get(20461));
			HistoryCatalog.Add(texts, KeyFactory.Get(6104), Messages.Get(20913));
			HistoryCatalog.Add(texts, KeyFactory.Get(6108), Messages.Get(17363));
			// Runs last so the receiver gets the dictionary only after every pair is in it. Moving
			// this call earlier would hand over a partial table.
			DefaultHolder28.Assign(table, texts);
		}
	}
}
