/*
 * Builds a fixed lookup from integer keys to text and exposes it through the Textos property of
 * ITextTable. The constructor fills a local dictionary. Each entry pairs the key that
 * KeyFactory.Get returns for its argument with the string that Messages.Get returns for its
 * argument. The filled dictionary is then published in one assignment. The arguments to
 * KeyFactory.Get step by 4 from 5876 to 6108, giving 59 pairs.
 */
using System.Collections.Generic;

namespace Holders {
	internal class TableTexts : ITextTable {
		/// <summary>
		/// Holds the finished table once the constructor returns; because the setter is public, any
		/// caller can replace the whole dictionary afterwards.
		/// </summary>
		public Dictionary<int, string> Textos {
			get; set; 
		}
		internal TableTexts() {
			Dictionary<int, string> texts = new Dictionary<int, string>();
			// The indexer is used instead of Add, so if two KeyFactory.Get results were equal, the
			// later line would overwrite the earlier text rather than throw.
			texts[KeyFactory.Get(5876)] = Messages.Get(14406);
			texts[KeyFactory.Get(5880)] = Messages.Get(14834);
			texts[KeyFactory.Get(5884)] = Messages.Get(14927);
			texts[KeyFactory.Get(5888)] = Messages.Get(14952);
			texts[KeyFactory.Get(5892)] = Messages.Get(14979);
			texts[KeyFactory.Get(5896)] = Messages.Get(15006);
			// Messages.Get(16032) is used again for argument 5912, so both keys map to the same
			// text; 16226, 14979 and 17363 also repeat further down.
			texts[KeyFactory.Get(5900)] = Messages.Get(16032);
			texts[KeyFactory.Get(5904)] = Messages.Get(16065);
			texts[KeyFactory.Get(5908)] = Messages.Get(16197);
			texts[KeyFactory.Get(5912)] = Messages.Get(16032);
			texts[KeyFactory.Get(5916)] = Messages.Get(16226);
			texts[KeyFactory.Get(5920)] = Messages.Get(16239);
			texts[KeyFactory.Get(5924)] = Messages.Get(16288);
			texts[KeyFactory.Get(5928)] = Messages.Get(16355);
			texts[KeyFactory.Get(5932)] = Messages.Get(16398);
			texts[KeyFactory.Get(5936)] = Messages.Get(16461);
			texts[KeyFactory.Get(5940)] = Messages.Get(16697);
			texts[KeyFactory.Get(5944)] = Messages.Get(16794);
			texts[KeyFactory.Get(5948)] = Messages.Get(17106);
			texts[KeyFactory.Get(5952)] = Messages.Get(17143);
			texts[KeyFactory.Get(5956)] = Messages.Get(17283);
			texts[KeyFactory.Get(5960)] = Messages.Get(17314);
			texts[KeyFactory.Get(5964)] = Messages.Get(17363);
			texts[KeyFactory.Get(5968)] = Messages.Get(17374);
			texts[KeyFactory.Get(5972)] = Messages.Get(17389);
			texts[KeyFactory.Get(5976)] = Messages.Get(17442);
			texts[KeyFactory.Get(5980)] = Messages.Get(17503);
			texts[KeyFactory.Get(5984)] = Messages.Get(17572);
			texts[KeyFactory.Get(5988)] = Messages.Get(17657);
			texts[KeyFactory.Get(5992)] = Messages.Get(17835);
			texts[KeyFactory.Get(5996)] = Messages.Get(13963);
			texts[KeyFactory.Get(6000)] = Messages.Get(17979);
			texts[KeyFactory.Get(6004)] = Messages.Get(17990);
			texts[KeyFactory.Get(6008)] = Messages.Get(18027);
			texts[KeyFactory.Get(6012)] = Messages.Get(18074);
			texts[KeyFactory.Get(6016)] = Messages.Get(16226);
			texts[KeyFactory.Get(6020)] = Messages.Get(18079);
			texts[KeyFactory.Get(6024)] = Messages.Get(18124);
			texts[KeyFactory.Get(6028)] = Messages.Get(18149);
			texts[KeyFactory.Get(6032)] = Messages.Get(18188);
			texts[KeyFactory.Get(6036)] = Messages.Get(18279);
			texts[KeyFactory.Get(6040)] = Messages.Get(18340);
			texts[KeyFactory.Get(6044)] = Messages.Get(18417);
			texts[KeyFactory.Get(6048)] = Messages.Get(18432);
			texts[KeyFactory.Get(6052)] = Messages.Get(18580);
			texts[KeyFactory.Get(6056)] = Messages.Get(18826);
			texts[KeyFactory.Get(6060)] = Messages.Get(18841);
			texts[KeyFactory.Get(6064)] = Messages.Get(14979);
			texts[KeyFactory.Get(6068)] = Messages.Get(19247);
			texts[KeyFactory.Get(6072)] = Messages.Get(17363);
			texts[KeyFactory.Get(6076)] = Messages.Get(19387);
			texts[KeyFactory.Get(6080)] = Messages.Get(19452);
			texts[KeyFactory.Get(6084)] = Messages.Get(19525);
			texts[KeyFactory.Get(6088)] = Messages.Get(20167);
			texts[KeyFactory.Get(6092)] = Messages.Get(20210);
			texts[KeyFactory.Get(6096)] = Messages.Get(20327);
			texts[KeyFactory.Get(6100)] = Messages.Get(20461);
			texts[KeyFactory.Get(6104)] = Messages.Get(20913);
			// This is the third pairing with Messages.Get(17363), after the arguments 5964 and
			// 6072.
			texts[KeyFactory.Get(6108)] = Messages.Get(17363);
			// Assigned only after every pair is added, so this constructor never exposes a
			// half-filled Textos.
			Textos = texts;
		}
	}
}
