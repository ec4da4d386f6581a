/*
 * Highlights source text in a RichTextBox in place. KeyWordFormat picks a keyword file by language
 * name and loads its word elements into keywords. It then colors every whole-word keyword match
 * blue, and for CSHARP and VB walks the lines to recolor comments. Find runs each search and
 * selects the match, so the SelectionColor assignment after it recolors exactly that text. The
 * keyword pass runs first, so comment coloring later overrides any blue inside comments.
 * caseSensitive is shared between the loader and Find: SQL sets it false, and a loaded file's
 * attribute then replaces it.
 */
using System;
using System.Xml;
using System.IO;
using System.Text;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
namespace DbToCode.Components
{
    /// <summary>
    /// Assistant 的摘要说明。
    /// </summary>
    public class Assistant
    {
        private XmlDocument xd = null;
        private System.Collections.ArrayList keywords = null;
        private bool caseSensitive = true;
        /// <summary>
        /// 构造函数
        /// </summary>
        public Assistant()
        {
        }
        /// <summary>
        /// RichTextBox.Find selects the text it finds on Windows but not under Mono, so the match is
        /// selected here.
        /// </summary>
        private int Find(System.Windows.Forms.RichTextBox richtextbox, string text, int start, int end)
        {
            // Whole-word matching always applies, and case matching is added only when
            // caseSensitive is true. An end of -1 searches to the end of the text.
            int index = richtextbox.Find(text, start, end, caseSensitive ? RichTextBoxFinds.WholeWord | RichTextBoxFinds.MatchCase : RichTextBoxFinds.WholeWord);
            if (index >= 0)
                richtextbox.Select(index, text.Length);
            return index;
        }
        public void KeyWordFormat(System.Windows.Forms.RichTextBox richtextbox, string language, string apppath)
        {
			#region 读取配置文件的关键字列表
            // For a language not listed here the name stays empty, so the path points at the
            // folder itself, loading fails in the try, and no keywords are colored.
            string xmlFileName="";
	        switch(language)
	        {
		        case "CSHARP":
			        xmlFileName="csharp.xml";
			        break;
		        case "SQL":
			        xmlFileName="sql.xml";
			        caseSensitive = false;
                    break;
		        case "VB":
			        xmlFileName="vb.xml";
			        break;
	        }

            // Load errors are swallowed. When the file cannot be read, the list stays empty.
            keywords = new ArrayList();
            try
            {
				xd=new System.Xml.XmlDocument();
				// With no resolver, external DTDs or entities referenced by the file are not
				// fetched.
				xd.XmlResolver = null;
				using (StreamReader textreader = new StreamReader(apppath+"\\"+xmlFileName))
					xd.Load(textreader);
				XmlElement element = xd.DocumentElement;
				// Each word element's first child value is one keyword. An empty word element
				// is skipped.
				XmlNodeList xnl = element.SelectNodes("/definition/word");
				for (int i = 0; i< xnl.Count; i++)
				{
					if (xnl[i].HasChildNodes)
						keywords.Add(xnl[i].ChildNodes[0].Value );
				}
                // This runs after the keyword loop, so a missing or malformed caseSensitive
                // attribute keeps the keywords already read and leaves caseSensitive at its
                // previous value.
                caseSensitive = bool.Parse(element.Attributes["caseSensitive"].Value);
            }
            catch
            {
            }
            #endregion
            //设置所有文本为黑色
            richtextbox.ForeColor=Color.Black;
            #region 第一次遍历：关键字处理
            int len_keyword=keywords.Count;
            for (int i=0;i<len_keyword;i++)
            {
                int index=0;    
                // Find selects each whole-word match, matching case when caseSensitive, and returns
                // -1 when none remains. index++ restarts the search just past the match start.
                while((index=Find(richtextbox,keywords[i].ToString(),index,-1))>=0)
                {    
                    // Example: "int" found at 4 becomes selected at 4 to 7; the next search starts
                    // at 5, so it cannot find the same match again.
                    index++;
                    richtextbox.SelectionColor=Color.Blue;          
                }
            }
            #endregion

            #region 第二次遍历：备注处理
            int linecount;
	        switch(language)
	        {
		        case "CSHARP":
					String[] lines;
					linecount=richtextbox.Lines.Length;
					lines = richtextbox.Lines;

					// start and end are character offsets of the current line in the whole text,
					// with 1 added per line break. For lines "ab" and "c", the first spans 0 to 3
					// and the second spans 3 to 5.
					int start=0,end=0,index;
					for(int i=0;i<linecount;i++)
					{
						string liTemp=lines[i];
						if(liTemp==null) continue;

						//一行判断有没有//
						int commentIndex=liTemp.IndexOf("//");
                        int summaryComment = liTemp.IndexOf("///");
                        int startComment = liTemp.IndexOf("/*"); 

						end=end+liTemp.Length+1;

                        // Checked before "//" because every "///" also contains "//". Lines
                        // containing a summary tag turn gray entirely; otherwise the slashes turn
                        // gray and the text after them green.
                        if( summaryComment >= 0 )
                        {

                            string valComment = liTemp.Substring(summaryComment);

                            if (valComment.IndexOf("summary>") >= 0)
                            {
                                Find(richtextbox, valComment, start, end);
                                richtextbox.SelectionColor = Color.Gray;
                            }
                            else
                            {
                                Find(richtextbox, "///", start, end);
                                richtextbox.SelectionColor = Color.Gray;
                                Find(richtextbox, valComment.Substring(3), start, end);
                                richtextbox.SelectionColor = Color.Green;
                            }

                        }
                        else
						if(commentIndex==0||commentIndex>0)
						{
							// Colors from the first "//" to the end of the line.
							string val=liTemp.Substring(commentIndex);
							Find(richtextbox, val, start, end);
							richtextbox.SelectionColor=Color.Green;
						}

                        if( startComment >= 0 )
                        {
                            index = liTemp.IndexOf("*/");
                            if (index < startComment) index = liTemp.Length; else index += 2;

                            string valComment = liTemp.Substring(startComment, index - startComment);
                            Find(richtextbox, valComment, start, end);
                            richtextbox.SelectionColor = Color.Green;
                        }
                        //注释完毕
						start=end;
					}
                    break;
				// A single quote starts a comment that runs to the end of the line.
				case "VB":
					String[] linesvb;
					linecount=richtextbox.Lines.Length;
					linesvb = richtextbox.Lines;

					int startvb=0,endvb=0,indexvb;

					for(int i=0;i<linecount;i++)
					{
						string liTemp=linesvb[i];
						if(liTemp==null) continue;

						//一行判断有没有'
						int commentIndex=liTemp.IndexOf("'");

						endvb=endvb+liTemp.Length+1;
					
						// Same as commentIndex >= 0.
						if(commentIndex==0||commentIndex>0)
						{
							string val=liTemp.Substring(commentIndex);
							Find(richtextbox, val, startvb, endvb);
							richtextbox.SelectionColor=Color.Green;
						}
                        //注释完毕
						startvb=endvb;
					}
                    break;
			}	
			#endregion
        }
    }
}
