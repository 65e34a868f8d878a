/*
 * Serves localized interface text from an XML resource chosen by the language code in
 * SettingsManager. Init calls UpdateLanguage, which parses that resource and keeps its first data
 * node in _xml. Every getter then reads from that tree with dotted path queries, where (@id==x)
 * selects a child by attribute and _text reads its text. Several lookups pick one option from a
 * list by comparing a percentage with each option's @perc threshold in document order, so the
 * first passing threshold wins. Lineup bodies are drawn from per-opinion index queues in
 * _lineupCounters, and ResetLineupCounters has to create those queues first.
 */
using System;
using System.Collections.Generic;

public class GuiTextManager : MonoSingleton <GuiTextManager>
{
			private XMLNode _xml;

			/// <summary>
			/// For each opinion id, the body_lineup indices still to hand out before the queue is
			/// refilled. It stays null until ResetLineupCounters runs.
			/// </summary>
			private Dictionary<string, List<int>> _lineupCounters;

			override public void Init ()
			{
						UpdateLanguage ();
			}

			public void UpdateLanguage ()
			{
						string langCode = MonoSingleton<SettingsManager>.instance.languageCode;
						// The path is relative to a Resources folder, so a language code of de
						// loads Languages/de/GUIStaticText.
						string langPath = "Languages/" + langCode + "/GUIStaticText";

						UnityEngine.TextAsset file = (UnityEngine.TextAsset)UnityEngine.Resources.Load (langPath);
		
						XMLParser xmlparser = new XMLParser ();
						XMLNode xmlnode = xmlparser.Parse (file.ToString ());
		
						// Only the first data element is kept, and every getter path starts below
						// it.
						_xml = xmlnode.GetNode ("data.0");
			}

			public string GetValue (string path)
			{
						return _xml.GetValue (path);
			}

			public string GetBuildingPanelType (string id)
			{
						// Both house shapes share one panel entry, so their ids are folded into
						// HOUSE before the lookup.
						if (id == BUILDING_TYPE.HOUSE_RECTANGLE.ToString () || id == BUILDING_TYPE.HOUSE_SQUARE.ToString ()) {
								id = "HOUSE";
						}
						
						XMLNode node = _xml.GetNode ("building.type.(@id==" + id + ")");
		
						if (node != null) {
								return node.GetValue ("_text");
						} else {
								// A missing id is logged and yields an empty string rather than
								// null, so callers can use the result directly.
								D.Err ("GuiTextManager could not retrieve building panel type according to the given id '" + id + "'. Check the xml to ensure that the id exists.");
								return string.Empty;
						}
						
			}

			public string GetMonthLabel (int monthID)
			{
						return _xml.GetValue ("general.time.month.(@id == " + monthID + ")._text");
			}

			public string GetPopulationPostfix ()
			{
						return _xml.GetValue ("topbar.population_postfix._text");
			}

			public XMLNode GetLineupAdvisorXML ()
			{
						return _xml.GetNode ("lineup.advisor.0");
			}

			public string GetElectionHeadline ()
			{
						return _xml.GetValue ("election.headline._text");
			}

			
			public string GetElectionVictoryText (bool hasWon)
			{
						if (hasWon) {
								return _xml.GetValue ("election.election_win._text");
						} else {
								return _xml.GetValue ("election.election_loose._text");
						}
			}

			public string GetElectionOpinionBody (XMLNode currentNode)
			{
						return currentNode.GetValue ("body_election._text");
			}

			public string GetElectionResultTitle (string keyword)
			{
						return _xml.GetValue ("election_result.title.(@id==" + keyword + ")._text");
			}

			public string GetElectionResultButtonLabel (string keyword)
			{
						return _xml.GetValue ("election_result.button.(@id==" + keyword + ")._text");
			}

			public string GetElectionResultStarsSubtitle (string keyword, string keywordPeriod)
			{
						return _xml.GetValue ("election_result.stars_subtitle." + keywordPeriod + ".(@id==" + keyword + ")._text");
			}

			public string GetElectionResultReasonMissingBuilding (string keyword, string keywordType, bool isBudget)
			{
						// The reason is nested by result keyword, then the missingBuilding reason,
						// then the building type. isBudget picks the budget advisor's wording,
						// otherwise the PR advisor's wording is used.
						XMLNode node = _xml.GetNode ("election_result.reasons.(@id==" + keyword + ").reason.(@id==missingBuilding).building.(@id==" + keywordType + ")");

						if (isBudget == true) {
								return node.GetValue ("advisor_budget._text");
						} else {
								return node.GetValue ("advisor_pr._text");
						}
			}

			public string GetElectionResultReasonFromAttribute (string keyword, string keywordAttr, bool isBudget)
			{
						// Same lookup as the missing-building case, but the reason is selected
						// directly by its attribute keyword.
						XMLNode node = _xml.GetNode ("election_result.reasons.(@id==" + keyword + ").reason.(@id==" + keywordAttr + ")");
			
						if (isBudget == true) {
								return node.GetValue ("advisor_budget._text");
						} else {
								return node.GetValue ("advisor_pr._text");
						}
			}

			public string GetElectionFocusArea (string keyword)
			{
						XMLNode node = _xml.GetNode ("general.election.focus_area.(@id==" + keyword + ")");

						return node.GetValue ("body._text");
			}

			public string GetChoosePlayerHeadline ()
			{
						return _xml.GetValue ("choose.headline_player._text");
			}

			public string GetChooseColourHeadline ()
			{
						return _xml.GetValue ("choose.headline_colour._text");
			}

			public string GetChooseLanguageHeadline ()
			{
						return _xml.GetValue ("choose.headline_language._text");
			}

			public string GetChooseNameHeadline ()
			{
						return _xml.GetValue ("choose.headline_name._text");
			}

			public XMLNode GetBudgetPageXML ()
			{
						return _xml.GetNode ("budget.0");
			}
	
			public XMLNode GetBudgetAdvisorData ()
			{
						XMLNode currentNode = null;
						// Scaled to 0–100 to match the integer @perc thresholds in the XML.
						float happiness = MonoSingleton<MoneyManager>.instance.budgetHappinessPerc * 100;
						XMLNodeList advisorNodes = _xml.GetNodeList ("advisors.budget.option");

						// Returns the first option whose threshold the happiness meets or exceeds,
						// so options are read from highest to lowest. With 72 and thresholds 80,
						// 60, 0, the 60 option is chosen. If no option passes, null is returned.
						for (int i = 0, len = advisorNodes.Count; i < len; i++) {

								XMLNode node = (XMLNode)advisorNodes [i];
								int perc = int.Parse (node.GetValue ("@perc"));

								if (happiness >= perc) {
			
										currentNode = node;
										break;
								}       

						}

						return currentNode;
			}
	
			public string GetBudgetAdvisorTitleValue (XMLNode currentNode)
			{
						return currentNode.GetValue ("title._text");
			}
	
			public string GetBudgetAdvisorBodyValue (XMLNode currentNode)
			{
						return currentNode.GetValue ("body._text");
			}

			public XMLNode GetBudgetOpinionNode (float perc, string id)
			{
						XMLNodeList optionNodes = _xml.GetNodeList ("budget.advisor.opinions.(@id==" + id + ").opinion");
						int total = optionNodes.Count;
						// When no threshold is passed, the second-to-last opinion is the default,
						// so the list needs at least two entries.
						XMLNode currentOption = (XMLNode)optionNodes [total - 2];
						
						for (int i = 0; i < total; i++) {
			
								XMLNode node = (XMLNode)optionNodes [i];
				
								// The population_low entry is never chosen by threshold here;
								// GetBudgetSpecialOpinion reaches entries like it by id.
								if (node.GetValue ("@id") == "population_low") {
										continue;
								}	
				
								int nodePerc = int.Parse (node.GetValue ("@perc"));
				
				
								// The comparison is strictly greater, so perc 60 against a
								// threshold of 60 moves on to the next option.
								if (perc > nodePerc) {
										currentOption = node;
										break;
								}	
								
						}

			
						return currentOption;
			}

			public XMLNode GetBudgetSpecialOpinion (string id, string specialID)
			{
						return _xml.GetNode ("budget.advisor.opinions.(@id==" + id + ").opinion.(@id==" + specialID + ")");
			}

			public XMLNode GetBudgetTaxOpinionsXML (string id)
			{
						return _xml.GetNode ("budget.advisor.opinions.(@id == " + id + ")");
			}

			public string GetPersonName (string id)
			{
						string name = _xml.GetValue ("general.people.person.(@id == " + id + ").name._text");
			
						// #NAME# in the XML is a placeholder that is replaced by the player's
						// chosen name.
						name = name.Replace ("#NAME#", MonoSingleton<SettingsManager>.instance.chosenName);
			
						return name;
			}

			public string GetPersonTitle (string id)
			{
						string title = _xml.GetValue ("general.people.person.(@id == " + id + ").title._text");
			
						// Anne's title goes through AnnePersonality.GetTitle instead of being
						// returned as written.
						if (id == PERSONALITY_TYPE.ANNE.ToString ()) {
								return AnnePersonality.GetTitle (title);
						} else {
								return title;
						}
			}
			
			public XMLNode GetOpinionNodeNewBuilding (string id, float perc, int importance)
			{
						return GetOpinionNode (id, perc, importance, "new_building");
			}
			
			public XMLNode GetOpinionNodeUpgrade (string id, float perc, int importance)
			{
						return GetOpinionNode (id, perc, importance, "upgrade");
			}
			
			/// <summary>
			/// Looks up the option list for an opinion id, optionally under a sub-node such as
			/// new_building or upgrade. It picks an option by percentage, then swaps in that
			/// option's importance_negative or importance_positive variant when one exists.
			/// </summary>
			public XMLNode GetOpinionNode (string id, float perc, int importance, string nodeName = null)
			{
						string basePath = "general.opinions.opinion.(@id == " + id + ")";
						string path = basePath;
		
						if (nodeName != null) {
								path += "." + nodeName;
						}
		
						path += ".option";
		
						XMLNodeList optionNodes = _xml.GetNodeList (path);
		
						// Opinions without the requested sub-node fall back to their plain option
						// list.
						if (optionNodes == null) {
								optionNodes = _xml.GetNodeList (basePath + ".option");
						}
		
						int total = optionNodes.Count;
						// If no threshold is passed, the last option is used and selectedPerc
						// stays -1.
						XMLNode currentOption = (XMLNode)optionNodes [total - 1];
						int selectedPerc = -1;
		
						for (int i = 0; i < total; i++) {
			
								XMLNode node = (XMLNode)optionNodes [i];
								int nodePerc = int.Parse (node.GetValue ("@perc"));
				
				
								// With perc 55 and thresholds 80, 50, 20, the 50 option is chosen
								// and selectedPerc becomes 50.
								if (perc > nodePerc) {
										currentOption = node;
										selectedPerc = nodePerc;
										break;
								}
			
								//No else because the percentage can have gaps
								
						}
		
						// An importance of zero counts as positive.
						if (importance < 0) {
			
								XMLNode negativeNode = currentOption.GetNode ("importance_negative.0");
			
								if (negativeNode != null) {
										currentOption = negativeNode;
										// The chosen option's threshold is written onto the
										// variant's @perc so callers reading @perc see it. This
										// changes the shared _xml tree, and the value stays there
										// until the next reload.
										currentOption.SetValue (string.Empty, "@perc", selectedPerc.ToString ());
								}
			
						} else {
								XMLNode positiveBuildingNode = currentOption.GetNode ("importance_positive.0");
			
								if (positiveBuildingNode != null) {
										currentOption = positiveBuildingNode;
										currentOption.SetValue (string.Empty, "@perc", selectedPerc.ToString ());
								}
			
						}
			
						return currentOption;
						
			}
			
			public XMLNode GetOpinionNode (string id)
			{
						return _xml.GetNode ("general.opinions.opinion.(@id == " + id + ")");
			}

			public XMLNode GetLineupOpinionNode (float perc)
			{
						XMLNodeList optionNodes = _xml.GetNodeList ("lineup.advisor.opinions.opinion");
						int total = optionNodes.Count;
						// Uses the same selection as GetOpinionNode: the last option is the
						// default, and the first threshold strictly below perc wins.
						XMLNode currentOption = (XMLNode)optionNodes [total - 1];
			
						for (int i = 0; i < total; i++) {
				
								XMLNode node = (XMLNode)optionNodes [i];
								int nodePerc = int.Parse (node.GetValue ("@perc"));
									
					
								if (perc > nodePerc) {
										currentOption = node;
										break;
								}
				
								//No else because the percentage can have gaps
				
						}
			
						return currentOption;
			}
	
			public string GetRandomNodeEntry (XMLNode currentNode, string nodeName)
			{
						XMLNodeList children = currentNode.GetNodeList (nodeName);
						int random = 0;
			
						// Range with int bounds excludes the maximum, so any index from 0 to
						// Count-1 can come up. A single child skips the random call.
						if (children.Count > 1) {
								random = UnityEngine.Random.Range (0, children.Count);
						}
			
						return ((XMLNode)children [random]).GetValue ("_text");
			}
	
			public void ResetLineupCounters ()
			{
						// Call this before the first GetLineupOptionBody on a node with several
						// bodies, because the dictionary only exists from here. Calling it again
						// forgets every queue.
						_lineupCounters = new Dictionary<string, List<int>> ();
			}

			public string GetLineupOptionBody (XMLNode currentNode, string opinionID)
			{
						XMLNodeList children = currentNode.GetNodeList ("body_lineup");
						int counter = 0;
			
						// With a single body there is nothing to rotate, so index 0 is used
						// without touching the counters.
						if (children.Count > 1) {
			
								List<int> currentCounter = null;
			
								if (!_lineupCounters.ContainsKey (opinionID)) {
				
										List<int> newList = new List<int> ();
										_lineupCounters [opinionID] = newList;
										currentCounter = newList;

								} else {
				
										currentCounter = _lineupCounters [opinionID];
				
								}
			
								if (currentCounter.Count == 0) {
										// A new or exhausted queue is refilled from
										// UniqueRandomList over the index range 0 to Count-1.
										currentCounter = Development.Random.UniqueRandomList (0, children.Count - 1);
								}
			
								// Indices are taken from the front one at a time, so every queued
								// body is shown before the queue is refilled.
								counter = currentCounter [0];
								currentCounter.RemoveAt (0);
			
								// Needed after a refill, because the new list is not yet stored in
								// the dictionary.
								_lineupCounters [opinionID] = currentCounter;
	
						}
			
						return ((XMLNode)children [counter]).GetValue ("_text");
			}
	
			public string GetLineupOptionButton (XMLNode currentNode)
			{
						return currentNode.GetValue ("button_lineup._text");
			}

			public string GetGameCompleteTitle (bool hasWon)
			{
						string id = "win";

						if (!hasWon) {
								id = "loss";
						}

						return _xml.GetValue ("game_complete.title.(@id == " + id + ")._text");
			}
	
			public string GetGameCompleteBody (bool hasWon, bool hasInternet)
			{
						// Builds one of the ids win_internet, win_no_internet, loss_internet or
						// loss_no_internet.
						string id = "win_";

						if (!hasWon) {
								id = "loss_";
						}

						if (hasInternet) {
								id += "internet";
						} else {
								id += "no_internet";
						}

						return _xml.GetValue ("game_complete.body.(@id == " + id + ")._text");
			}

			public string GetGameCompleteError ()
			{
						return _xml.GetValue ("game_complete.error.(@id==blacklist)._text");
			}

			public XMLNode GetQuitApplicationXML ()
			{
						return _xml.GetNode ("general.quit.0");
			}
}
