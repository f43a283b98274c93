/*
 * Builds a genetic linkage map from a table of markers by individuals through a fixed series of
 * steps, and each step replaces the text view. DataProcess encodes the file and calls DataLoad,
 * which fills symmetric recombination and LOD matrices. DataGroup clusters linked markers into
 * maps, GroupProcess reorders each map to shorten it, MarkerInsert adds unmapped markers to those
 * orders, and ManualProcess rebuilds the maps from text the user edited. Every map step ends in
 * ShowMaps, which recomputes unmapped, so each later step relies on the matrices and maps the
 * earlier ones left. Markers are stored as indices, not names, throughout.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
namespace WindowsFormsApplication1
{
    public class MainForm : Form
    {
        private DockPanel dockPanel;
        private DockContent viewContent;
        private TextBox txtView;
        private BottomSubForm bottomSubForm;

        private string fileName;
        /// <summary>
        /// Marker names in file order. A marker's index here is its row in scores, recombination
        /// and lod, and it is the value stored in maps and unmapped.
        /// </summary>
        private string[] markerNames;
        /// <summary>
        /// One row a marker, one score an individual: 1 for A, 2 for B, 0 for missing.
        /// </summary>
        private int[][] scores;
        /// <summary>
        /// Symmetric marker-by-marker recombination fractions in [0, 0.5]. The diagonal stays 0,
        /// and a pair with no individual scored in both gets 0.5.
        /// </summary>
        private double[,] recombination;
        /// <summary>
        /// Symmetric LOD scores: log10 of the pair's likelihood at its estimated fraction over its
        /// likelihood at 0.5. An unlinked or capped pair gets 0, and no value is ever negative.
        /// </summary>
        private double[,] lod;
        /// <summary>
        /// Each linkage group's map, by group number: its markers in map order.
        /// </summary>
        private SortedDictionary<int, List<int>> maps = new SortedDictionary<int, List<int>>();
        /// <summary>
        /// Indices of markers that are in no map, in ascending order. ShowMaps rebuilds it every
        /// time maps are shown, and MarkerInsert reads it.
        /// </summary>
        private List<int> unmapped = new List<int>();

        /// <summary>
        /// Lays out a dock panel filling the form, with a multiline, non-wrapping text box inside
        /// the View document so tab-separated lines stay whole. The bottom panel is created here
        /// but only docked in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.dockPanel = new WeifenLuo.WinFormsUI.Docking.DockPanel();
            this.viewContent = new WeifenLuo.WinFormsUI.Docking.DockContent();
            this.txtView = new System.Windows.Forms.TextBox();
            this.bottomSubForm = new BottomSubForm();
            this.viewContent.SuspendLayout();
            this.SuspendLayout();
            // 
            // dockPanel
            // 
            this.dockPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dockPanel.DockBottomPortion = 270D;
            this.dockPanel.DocumentStyle = WeifenLuo.WinFormsUI.Docking.DocumentStyle.DockingWindow;
            this.dockPanel.Name = "dockPanel";
            this.dockPanel.Theme = new WeifenLuo.WinFormsUI.Docking.VS2015LightTheme();
            // 
            // txtView
            // 
            this.txtView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtView.Multiline = true;
            this.txtView.Name = "txtView";
            this.txtView.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtView.WordWrap = false;
            // 
            // viewContent
            // 
            this.viewContent.CloseButtonVisible = false;
            this.viewContent.Controls.Add(this.txtView);
            this.viewContent.Name = "viewContent";
            this.viewContent.Text = "View";
            // 
            // MainForm
            // 
            this.ClientSize = new System.Drawing.Size(1360, 760);
            this.Controls.Add(this.dockPanel);
            this.Name = "MainForm";
            this.Text = "Genetic Map";
            this.viewContent.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public MainForm()
        {
            InitializeComponent();
            this.viewContent.Show(this.dockPanel, DockState.Document);
            this.bottomSubForm.mainForm = this;
            this.bottomSubForm.Show(this.dockPanel);
            this.bottomSubForm.SetStep(1);
        }

        /// <summary>
        /// Step One: asks for a genotype file, then loads it.
        /// </summary>
        public void DataProcess()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Genotype files (*.txt;*.csv)|*.txt;*.csv|All files (*.*)|*.*";
            // Cancelling the dialog leaves the loaded data and the view unchanged.
            if (dialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }
            this.DataProcess(dialog.FileName);
        }

        /// <summary>
        /// Reads and encodes a genotype file; a line whose score count differs from the number of
        /// individuals shows a message and loads nothing.
        /// </summary>
        public void DataProcess(string path)
        {
            // Cells split on tab or comma, so either delimiter works, even mixed on one line.
            char[] separators = { '\t', ',' };
            string[] lines = File.ReadAllLines(path);
            // The header row fixes the individual count as every cell after the first; for example
            // "marker,i1,i2,i3,i4" gives 4.
            int individuals = lines[0].Split(separators).Length - 1;
            List<string> names = new List<string>();
            List<int[]> rows = new List<int[]>();
            for (int i = 1; i < lines.Length; i++)
            {
                string[] cells = lines[i].Split(separators);
                // Lines with no visible content, such as a trailing empty line, are skipped before
                // the count check and are not markers.
                if (string.Concat(cells).Trim().Length == 0)
                {
                    continue;
                }
                // A mismatch aborts before any field is set, so the earlier data, file name and
                // step stay as they were.
                if (cells.Length - 1 != individuals)
                {
                    // i + 1 is the one-based line number in the file, counting the header.
                    MessageBox.Show("Line " + (i + 1) + " has " + (cells.Length - 1) + " scores, " + individuals + " expected", "Error");
                    return;
                }
                names.Add(cells[0].Trim());
                // Encodes each score case-insensitively: "A" gives 1 and "B" gives 2. Any other
                // text, such as "-", "H" or an empty cell, is not found and gives 0, which means
                // missing.
                rows.Add(cells.Skip(1).Select(cell => Array.IndexOf(new[] { "A", "B" }, cell.Trim().ToUpperInvariant()) + 1).ToArray());
            }
            this.fileName = Path.GetFileName(path);
            this.markerNames = names.ToArray();
            this.scores = rows.ToArray();
            this.bottomSubForm.SetFileName(this.fileName);
            this.bottomSubForm.SetStep(2);
            this.DataLoad();
        }

        /// <summary>
        /// Computes the two-point recombination fraction and LOD of every pair of markers.
        /// </summary>
        public void DataLoad()
        {
            // With no markers the individual count falls back to 0 rather than reading scores[0].
            int count = this.markerNames.Length;
            int individuals = count == 0 ? 0 : this.scores[0].Length;
            int missing = 0;
            this.recombination = new double[count, count];
            this.lod = new double[count, count];
            for (int a = 0; a < count; a++)
            {
                // Missing scores are counted once per row, outside the pair loop.
                missing += this.scores[a].Count(score => score == 0);
                for (int b = a + 1; b < count; b++)
                {
                    int n = 0, k = 0;
                    // Only individuals scored in both markers count: n is their number and k is
                    // how many of them have differing scores.
                    for (int x = 0; x < individuals; x++)
                    {
                        if (this.scores[a][x] != 0 && this.scores[b][x] != 0)
                        {
                            n++;
                            k += this.scores[a][x] != this.scores[b][x] ? 1 : 0;
                        }
                    }
                    // r is the share of differing scores, capped at 0.5. A pair with no shared
                    // scored individual is treated as unlinked.
                    double r = n == 0 ? 0.5 : Math.Min(0.5, (double)k / n);
                    this.recombination[a, b] = this.recombination[b, a] = r;
                    // LOD = log10(r^k (1−r)^(n−k) / 0.5^n). The k == 0 branch avoids 0·log10(0),
                    // which would give NaN. Example: n = 10, k = 1, r = 0.1 gives 3.0103 − 1 −
                    // 0.4118 = 1.5985.
                    this.lod[a, b] = this.lod[b, a] = n * Math.Log10(2) + (k == 0 ? 0 : k * Math.Log10(r)) + (n - k) * Math.Log10(1 - r);
                }
            }
            // The divisor is at least 1, so an empty table shows 0.0% rather than NaN. For
            // example, 3 missing out of 2 × 4 scores shows 37.5%.
            this.ShowView(new List<string> {
                "File: " + this.fileName,
                "Markers: " + count,
                "Individuals: " + individuals,
                "Missing scores: " + (100.0 * missing / Math.Max(1, count * individuals)).ToString("0.0", CultureInfo.InvariantCulture) + "%" });
            this.bottomSubForm.SetStep(3);
        }

        /// <summary>
        /// Step Two: the groupNum largest linkage groups of two or more markers, largest first.
        /// </summary>
        public void DataGroup(float DistThres, float LODThres, int groupNum)
        {
            int count = this.markerNames.Length;
            bool[] seen = new bool[count];
            List<List<int>> groups = new List<List<int>>();
            for (int first = 0; first < count; first++)
            {
                if (seen[first])
                {
                    continue;
                }
                seen[first] = true;
                List<int> group = new List<int> { first };
                // The group list grows while it is walked, so markers linked to any later member
                // are pulled in as well. Each group becomes a connected component of the link
                // graph, seeded by its lowest unseen marker.
                for (int g = 0; g < group.Count; g++)
                {
                    for (int other = 0; other < count; other++)
                    {
                        // A link needs both LOD ≥ LODThres and a distance in Morgans ≤ DistThres.
                        // r = 0.5 gives an infinite distance and never links; r = 0.1 gives
                        // −0.5·ln 0.8 = 0.1116 M.
                        if (!seen[other] && this.lod[group[g], other] >= LODThres
                            && -0.5 * Math.Log(1 - 2 * this.recombination[group[g], other]) <= DistThres)
                        {
                            seen[other] = true;
                            group.Add(other);
                        }
                    }
                }
                // Sorted so that members appear in file order until GroupProcess reorders them.
                group.Sort();
                groups.Add(group);
            }
            this.maps.Clear();
            List<string> view = new List<string>();
            // A lone marker never forms a group. Groups are ranked by size, with ties keeping the
            // order of their lowest marker, and groups beyond groupNum leave their markers
            // unmapped.
            foreach (List<int> group in groups.Where(g => g.Count >= 2).OrderByDescending(g => g.Count).Take(groupNum))
            {
                // Keys run 1, 2, 3 … in ranked order, and the header reads the same number back
                // from the new count.
                this.maps[this.maps.Count + 1] = group;
                view.Add("Group " + this.maps.Count + ": " + group.Count + " markers");
                view.AddRange(group.Select(marker => this.markerNames[marker]));
                view.Add("");
            }
            this.ShowMaps(view);
            this.bottomSubForm.SetStep(4);
        }

        /// <summary>
        /// Step Three: searches each group's shortest marker order by random starts and reversals.
        /// </summary>
        public void GroupProcess(float NbRun, float CollectMaps)
        {
            // The seed is fixed, so the same maps and settings always give the same results.
            Random random = new Random(1);
            // CollectMaps is truncated and raised to at least 1, so 0.5 keeps one map.
            int keep = Math.Max(1, (int)CollectMaps);
            List<string> view = new List<string>();
            // The keys are copied so that entries can be replaced inside the loop.
            foreach (int group in this.maps.Keys.ToList())
            {
                List<int> markers = this.maps[group];
                // A run count below 1 falls back to one run per marker.
                int runs = (int)NbRun < 1 ? markers.Count : (int)NbRun;
                Dictionary<string, List<int>> found = new Dictionary<string, List<int>>();
                for (int run = 0; run < runs; run++)
                {
                    // Each run starts from a random shuffle and descends to a local optimum
                    // through Improve.
                    List<int> order = markers.OrderBy(marker => random.Next()).ToList();
                    this.Improve(order);
                    // An order and its reverse are the same map. Turning each order so its first
                    // index is below its last gives both one key, so found keeps each distinct map
                    // only once.
                    if (order[0] > order[order.Count - 1])
                    {
                        order.Reverse();
                    }
                    found[string.Join(",", order)] = order;
                }
                // Shortest first. OrderBy is stable, so equal lengths keep the order in which they
                // were found. Only the best map replaces the group's entry for later steps; the
                // others are only displayed.
                List<List<int>> best = found.Values.OrderBy(this.MapLength).Take(keep).ToList();
                this.maps[group] = best[0];
                for (int k = 0; k < best.Count; k++)
                {
                    this.AddMapBlock(view, group, k + 1, best[k]);
                }
            }
            this.ShowMaps(view);
            this.bottomSubForm.SetStep(5);
        }

        /// <summary>
        /// Step Four: puts each unmapped marker beside its best linked marker's group, where it
        /// lengthens that map least.
        /// </summary>
        public void MarkerInsert()
        {
            // Iterates a copy of unmapped, which ShowMaps replaces only at the end. Markers are
            // tried in index order, and each insertion lengthens that map for the markers after
            // it.
            foreach (int marker in this.unmapped.ToList())
            {
                int bestGroup = 0;
                double bestLod = double.MinValue;
                // Finds the mapped marker with the highest LOD to this one and takes its group.
                // Because the comparison is strict, the first of equal LODs wins.
                foreach (KeyValuePair<int, List<int>> map in this.maps)
                {
                    foreach (int other in map.Value.Where(other => this.lod[marker, other] > bestLod))
                    {
                        bestLod = this.lod[marker, other];
                        bestGroup = map.Key;
                    }
                }
                // A best LOD under 3, or no maps at all (bestLod then stays MinValue), leaves the
                // marker unmapped.
                if (bestLod < 3)
                {
                    continue;
                }
                List<int> order = this.maps[bestGroup];
                int place = 0;
                double least = double.MaxValue;
                // Tries every gap, both ends included. The cost is the new edges minus the edge
                // they replace: for order u, v, p = 1 costs d(u,m) + d(m,v) − d(u,v), while p = 0
                // costs only d(m,u).
                for (int p = 0; p <= order.Count; p++)
                {
                    double added = (p > 0 ? this.Distance(order[p - 1], marker) : 0) + (p < order.Count ? this.Distance(marker, order[p]) : 0)
                        - (p > 0 && p < order.Count ? this.Distance(order[p - 1], order[p]) : 0);
                    if (added < least)
                    {
                        least = added;
                        place = p;
                    }
                }
                // Inserts into the list held in maps itself, so the stored map grows in place.
                order.Insert(place, marker);
            }
            // All maps are shown, each as map 1, with their positions recomputed.
            List<string> view = new List<string>();
            foreach (KeyValuePair<int, List<int>> map in this.maps)
            {
                this.AddMapBlock(view, map.Key, 1, map.Value);
            }
            this.ShowMaps(view);
            this.bottomSubForm.SetStep(6);
        }

        /// <summary>
        /// Step Five: reads the map blocks back from the view as the user edited them and
        /// recomputes their positions.
        /// </summary>
        public void ManualProcess()
        {
            // Each block pairs the group number from its header with its markers, in the order
            // their lines appear.
            List<KeyValuePair<int, List<int>>> blocks = new List<KeyValuePair<int, List<int>>>();
            List<int> block = null;
            foreach (string line in this.txtView.Lines)
            {
                // Matches both "Group 1: …" and "Group 1 map 2: …" headers.
                Match header = Regex.Match(line, @"^Group (\d+)");
                if (header.Success)
                {
                    block = new List<int>();
                    blocks.Add(new KeyValuePair<int, List<int>>(int.Parse(header.Groups[1].Value), block));
                }
                else if (line.Trim().Length == 0)
                {
                    // A blank line ends the block, so later lines such as Unmapped are ignored
                    // until the next header.
                    block = null;
                }
                else if (block != null)
                {
                    // Only the text before the first tab counts, so edited positions are ignored
                    // and recomputed.
                    string name = line.Split('\t')[0].Trim();
                    int marker = Array.IndexOf(this.markerNames, name);
                    if (marker < 0)
                    {
                        MessageBox.Show("\"" + name + "\" is not a marker of the data", "Error");
                        // Returns before maps is cleared, so the previous maps and the edited text
                        // stay as they were.
                        return;
                    }
                    block.Add(marker);
                }
            }
            this.maps.Clear();
            List<string> view = new List<string>();
            for (int b = 0; b < blocks.Count; b++)
            {
                int group = blocks[b].Key;
                // When a group number heads several blocks, only its first block becomes the map.
                // The rest are shown as map 2, 3 … but are not stored.
                if (!this.maps.ContainsKey(group))
                {
                    this.maps[group] = blocks[b].Value;
                }
                this.AddMapBlock(view, group, 1 + blocks.Take(b).Count(other => other.Key == group), blocks[b].Value);
            }
            // Markers left out of every stored block become unmapped again here.
            this.ShowMaps(view);
        }

        /// <summary>
        /// Haldane distance in cM, with r held at 0.499 at most so that it stays finite.
        /// </summary>
        private double Distance(int a, int b)
        {
            // −50·ln(1 − 2r) in cM, so r = 0.1 gives 11.16 cM. The cap turns r = 0.5 into about
            // 310.7 cM.
            return -50 * Math.Log(1 - 2 * Math.Min(this.recombination[a, b], 0.499));
        }

        /// <summary>
        /// Sums the distances between neighbours in the order; an order of fewer than two markers
        /// gives 0.
        /// </summary>
        private double MapLength(List<int> order)
        {
            double length = 0;
            for (int i = 1; i < order.Count; i++)
            {
                length += this.Distance(order[i - 1], order[i]);
            }
            return length;
        }

        /// <summary>
        /// Reverses any stretch of the order that shortens the map, until none does.
        /// </summary>
        private void Improve(List<int> order)
        {
            // Reversing positions i..j changes only the edges at its two ends, because Distance is
            // symmetric, so only those edges are compared. At either end of the list there is no
            // outer edge to count.
            bool improved = true;
            while (improved)
            {
                improved = false;
                for (int i = 0; i < order.Count - 1; i++)
                {
                    for (int j = i + 1; j < order.Count; j++)
                    {
                        double before = 0, after = 0;
                        if (i > 0)
                        {
                            before += this.Distance(order[i - 1], order[i]);
                            after += this.Distance(order[i - 1], order[j]);
                        }
                        if (j < order.Count - 1)
                        {
                            before += this.Distance(order[j], order[j + 1]);
                            after += this.Distance(order[i], order[j + 1]);
                        }
                        // The 1e-9 margin keeps floating-point ties from being swapped back and
                        // forth. Every accepted reversal shortens the map, so the loop ends.
                        if (after < before - 1e-9)
                        {
                            // Later j values in the same pass are compared against the reversed
                            // list.
                            order.Reverse(i, j - i + 1);
                            improved = true;
                        }
                    }
                }
            }
        }

        private void AddMapBlock(List<string> view, int group, int number, List<int> order)
        {
            // The header carries the total length. Each marker line gives a name and its
            // cumulative position from 0.0, so the last position equals the total. Invariant
            // culture keeps a point as the decimal mark.
            view.Add("Group " + group + " map " + number + ": " + order.Count + " markers, " + this.MapLength(order).ToString("0.0", CultureInfo.InvariantCulture) + " cM");
            double position = 0;
            for (int i = 0; i < order.Count; i++)
            {
                position += i > 0 ? this.Distance(order[i - 1], order[i]) : 0;
                view.Add(this.markerNames[order[i]] + "\t" + position.ToString("0.0", CultureInfo.InvariantCulture));
            }
            view.Add("");
        }

        /// <summary>
        /// Marks every marker in no group's map unmapped, then shows the view closed by the
        /// Unmapped line.
        /// </summary>
        private void ShowMaps(List<string> view)
        {
            // A marker counts as mapped if any map's list holds it; the result stays in index
            // order.
            this.unmapped = Enumerable.Range(0, this.markerNames.Length).Where(marker => !this.maps.Values.Any(map => map.Contains(marker))).ToList();
            view.Add("Unmapped: " + (this.unmapped.Count == 0 ? "none" : string.Join(", ", this.unmapped.Select(marker => this.markerNames[marker]))));
            this.ShowView(view);
        }

        private void ShowView(List<string> view)
        {
            // Lines are joined with CRLF, which ManualProcess reads back through Lines.
            this.txtView.Text = string.Join("\r\n", view);
        }
    }
}
