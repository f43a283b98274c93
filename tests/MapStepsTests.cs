/*
 * Drives MainForm end to end through its controls using xUnit. Each case writes a genotype file to
 * the temporary folder, loads it on a shown form, sets text boxes and clicks buttons found by
 * name, then checks the text view. Text boxes keep their values between presses, so a field set
 * once stays set for later clicks in the same case. The simulated data uses fixed seeds, so the
 * checks on groups, orders and distances repeat exactly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using WindowsFormsApplication1;
using Xunit;

public class MapStepsTests
{
    /// <summary>
    /// A simulated backcross of 150 individuals: chromosomes a (8 markers), b (6) and c (4), 5 cM
    /// apart; "loose" 40 cM beyond a8; "free" linked to none. The file lists them shuffled.
    /// </summary>
    private static string Simulate()
    {
        // The seed is fixed, so every call writes the same file.
        Random random = new Random(5);
        Dictionary<string, int[]> rows = new Dictionary<string, int[]>();
        foreach (KeyValuePair<string, int> chromosome in new Dictionary<string, int> { { "a", 8 }, { "b", 6 }, { "c", 4 } })
        {
            for (int m = 1; m <= chromosome.Value; m++)
            {
                rows[chromosome.Key + m] = new int[150];
            }
        }
        rows["loose"] = new int[150];
        rows["free"] = new int[150];
        // For each individual, a chromosome's first marker is a random 0 or 1, and each later
        // marker flips with probability 0.5(1 − e^−0.1), the Haldane fraction for 5 cM. loose uses
        // e^−0.8 instead, which is 40 cM from a8.
        for (int i = 0; i < 150; i++)
        {
            foreach (string chromosome in new[] { "a", "b", "c" })
            {
                int score = random.Next(2);
                for (int m = 1; rows.ContainsKey(chromosome + m); m++)
                {
                    score = m > 1 && random.NextDouble() < 0.5 * (1 - Math.Exp(-0.1)) ? 1 - score : score;
                    rows[chromosome + m][i] = score;
                }
            }
            rows["loose"][i] = random.NextDouble() < 0.5 * (1 - Math.Exp(-0.8)) ? 1 - rows["a8"][i] : rows["a8"][i];
            rows["free"][i] = random.Next(2);
        }
        List<string> lines = new List<string> { "marker\t" + string.Join("\t", Enumerable.Range(1, 150).Select(i => "i" + i)) };
        foreach (KeyValuePair<string, int[]> row in rows.OrderBy(row => random.Next()))
        {
            // Scores are written as A and lowercase b, with about 2% replaced by "-", so case
            // folding and missing data are both exercised.
            lines.Add(row.Key + "\t" + string.Join("\t", row.Value.Select(score => random.NextDouble() < 0.02 ? "-" : score == 0 ? "A" : "b")));
        }
        return WriteFile("simulated.txt", lines.ToArray());
    }

    private static string WriteFile(string name, params string[] lines)
    {
        // Overwrites any earlier file of the same name.
        string path = Path.Combine(Path.GetTempPath(), name);
        File.WriteAllLines(path, lines);
        return path;
    }

    private static MainForm Open(string path)
    {
        MainForm form = new MainForm();
        form.Show();
        form.DataProcess(path);
        return form;
    }

    private static T Find<T>(Form form, string name) where T : Control
    {
        // Searches all nested controls, including those on the docked bottom panel, and throws if
        // the name is missing.
        return (T)form.Controls.Find(name, true)[0];
    }

    private static string Press(MainForm form, string button, params string[] fields)
    {
        // fields holds name/value pairs, for example "txtDistThres", "0.112".
        for (int i = 0; i < fields.Length; i += 2)
        {
            Find<TextBox>(form, fields[i]).Text = fields[i + 1];
        }
        Find<Button>(form, button).PerformClick();
        return Find<TextBox>(form, "txtView").Text;
    }

    /// <summary>
    /// Runs the action, closing the "Error" message box it opens, and gives that box's text.
    /// </summary>
    private static string ErrorShownBy(Action action)
    {
        string message = null;
        // A WinForms timer ticks on the UI thread, which keeps pumping messages inside the modal
        // box, so the tick can find the open Error box and close it. If no box opens, the result
        // stays null.
        Timer timer = new Timer { Interval = 100 };
        timer.Tick += (sender, e) =>
        {
            Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(open => open.Text == "Error");
            if (box != null)
            {
                // Reads the box's non-public msgbox_text field through reflection.
                message = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                box.Close();
            }
        };
        timer.Start();
        action();
        timer.Dispose();
        return message;
    }

    /// <summary>
    /// The markers of each block of the view, by its header line.
    /// </summary>
    private static Dictionary<string, string[][]> Blocks(string view)
    {
        // Splits the view at blank lines and keeps the blocks headed "Group ". Each header maps to
        // its lines split at tabs, so [i][0] is a name and [i][1] a position, when one is shown.
        return view.Split(new[] { "\r\n\r\n" }, StringSplitOptions.None).Where(block => block.StartsWith("Group "))
            .Select(block => block.Split(new[] { "\r\n" }, StringSplitOptions.None))
            .ToDictionary(block => block[0], block => block.Skip(1).Select(line => line.Split('\t')).ToArray());
    }

    [Fact]
    public void DataLoadReadsTheFileAndEnablesStepTwo()
    {
        // Checks that the blank line is skipped, lowercase scores are accepted, and 3 of 8 scores
        // count as missing: "-", "H" and the trailing empty cell.
        using (MainForm form = Open(WriteFile("small.csv", "marker,i1,i2,i3,i4", "m1,A,b,-,A", "", "m2,a,B,H,")))
        {
            Assert.Equal("small.csv", Find<Label>(form, "lbFileName").Text);
            Assert.Equal("File: small.csv\r\nMarkers: 2\r\nIndividuals: 4\r\nMissing scores: 37.5%", Find<TextBox>(form, "txtView").Text);
            // After loading, step three's box is enabled while step four's is still disabled.
            Assert.True(Find<GroupBox>(form, "groupBoxStepThree").Enabled);
            Assert.False(Find<GroupBox>(form, "groupBoxStepFour").Enabled);
        }
    }

    [Fact]
    public void ALineWithTooFewScoresLoadsNothing()
    {
        using (MainForm form = new MainForm())
        {
            form.Show();
            string path = WriteFile("short.csv", "marker,i1,i2,i3", "m1,A,B,A", "m2,A,B");
            Assert.Equal("Line 3 has 2 scores, 3 expected", ErrorShownBy(() => form.DataProcess(path)));
            Assert.Equal("", Find<Label>(form, "lbFileName").Text);
            Assert.Equal("", Find<TextBox>(form, "txtView").Text);
            Assert.False(Find<GroupBox>(form, "groupBoxStepThree").Enabled);
        }
    }

    [Fact]
    public void GroupingFollowsTheTwoPointLodAndHaldaneDistance()
    {
        // m1 and m2 differ in 1 of 10 individuals: r = 0.1, LOD 1.5985, distance 0.1116 M.
        // m3 equals m1 where both are scored, 10 of 10 individuals: r = 0, LOD 3.0103.
        using (MainForm form = Open(WriteFile("pairs.txt", "marker\t1\t2\t3\t4\t5\t6\t7\t8\t9\t10",
            "m1\tA\tA\tA\tA\tA\tB\tB\tB\tB\tB", "m2\tA\tA\tA\tA\tA\tB\tB\tB\tB\tA", "m3\tA\tA\tA\tA\tA\tB\tB\tB\tB\tB")))
        {
            // 0.1116 ≤ 0.112 and 1.5985 ≥ 1.59, so all three markers join. Later presses change
            // one threshold while the other keeps its earlier text.
            Assert.Equal("Group 1: 3 markers\r\nm1\r\nm2\r\nm3\r\n\r\nUnmapped: none", Press(form, "btnDataGroup", "txtDistThres", "0.112", "txtLODThres", "1.59"));
            // 0.111 is below m1–m2's 0.1116 M, so m2 drops out while m1–m3, at distance 0, stays.
            Assert.EndsWith("m1\r\nm3\r\n\r\nUnmapped: m2", Press(form, "btnDataGroup", "txtDistThres", "0.111"));
            Assert.EndsWith("m1\r\nm3\r\n\r\nUnmapped: m2", Press(form, "btnDataGroup", "txtDistThres", "0.112", "txtLODThres", "1.6"));
            // 3.02 exceeds even m1–m3's 3.0103, so no pair links and every marker is unmapped.
            Assert.Equal("Unmapped: m1, m2, m3", Press(form, "btnDataGroup", "txtLODThres", "3.02"));
        }
    }

    [Fact]
    public void DataGroupKeepsTheLargestGroups()
    {
        using (MainForm form = Open(Simulate()))
        {
            Dictionary<string, string[][]> groups = Blocks(Press(form, "btnDataGroup"));
            // The default thresholds recover the three simulated chromosomes, largest first.
            Assert.Equal(new[] { "Group 1: 8 markers", "Group 2: 6 markers", "Group 3: 4 markers" }, groups.Keys);
            Assert.All(groups["Group 1: 8 markers"], line => Assert.StartsWith("a", line[0]));
            Assert.All(groups["Group 3: 4 markers"], line => Assert.StartsWith("c", line[0]));
            string view = Press(form, "btnDataGroup", "txtGroupNum", "2");
            Assert.Equal(2, Blocks(view).Count);
            // With two groups kept, c's four markers plus loose and free make six unmapped names.
            Assert.Equal(6, view.Split('\n').Last().Split(',').Length);
            Assert.Contains("loose", view.Split('\n').Last());
            // No pair reaches LOD 1000, so all 20 markers are unmapped.
            Assert.Equal(20, Press(form, "btnDataGroup", "txtLODThres", "1000").Split(',').Length);
            Assert.False(Find<GroupBox>(form, "groupBoxStepFive").Enabled);
        }
    }

    [Fact]
    public void OrderFindsEachChromosomesOrder()
    {
        using (MainForm form = Open(Simulate()))
        {
            Press(form, "btnDataGroup");
            foreach (KeyValuePair<string, string[][]> map in Blocks(Press(form, "btnGroupProcess")))
            {
                string[] names = map.Value.Select(line => line[0]).ToArray();
                // A map may come out in either direction, so it is turned to start at marker 1.
                if (names[0].EndsWith("1") == false)
                {
                    names = names.Reverse().ToArray();
                }
                // Names must run 1, 2, 3 … of one chromosome, and each position must lie within 5
                // cM of 5 cM per step.
                Assert.Equal(names.Select((name, i) => name.Substring(0, 1) + (i + 1)), names);
                for (int i = 0; i < names.Length; i++)
                {
                    Assert.InRange(double.Parse(map.Value[i][1]), 5 * i - 5, 5 * i + 5);
                }
                Assert.EndsWith(map.Value.Length + " markers, " + map.Value.Last()[1] + " cM", map.Key);
            }
            // Collecting one map gives one block per group.
            Assert.Equal(3, Blocks(Press(form, "btnGroupProcess", "txtNbRun", "1", "txtCollectMaps", "1")).Count);
            Assert.True(Find<GroupBox>(form, "groupBoxStepFive").Enabled);
        }
    }

    [Fact]
    public void CollectMapsKeepsEachDifferentMapOnce()
    {
        // x and y are alike, so x-y-z and y-x-z are both shortest; their reverses are the same maps.
        using (MainForm form = Open(WriteFile("ties.txt", "marker\t1\t2\t3\t4\t5\t6\t7\t8\t9\t10",
            "x\tA\tA\tA\tA\tA\tB\tB\tB\tB\tB", "y\tA\tA\tA\tA\tA\tB\tB\tB\tB\tB", "z\tA\tA\tA\tA\tA\tB\tB\tB\tB\tA")))
        {
            Press(form, "btnDataGroup", "txtDistThres", "0.2", "txtLODThres", "1");
            Dictionary<string, string[][]> maps = Blocks(Press(form, "btnGroupProcess", "txtNbRun", "20", "txtCollectMaps", "3"));
            // Only two distinct shortest maps exist: x–y costs 0 and y–z, with r = 0.1, costs 11.2
            // cM. Reversed orders share a key, so asking for 3 shows 2.
            Assert.Equal(new[] { "Group 1 map 1: 3 markers, 11.2 cM", "Group 1 map 2: 3 markers, 11.2 cM" }, maps.Keys);
            Assert.Equal(new[] { "xyz", "yxz" }, maps.Values.Select(map => string.Concat(map.Select(line => line[0]))).OrderBy(order => order));
            // 0.5 truncates to 0, which is raised to one map.
            Assert.Single(Blocks(Press(form, "btnGroupProcess", "txtCollectMaps", "0.5")));
        }
    }

    [Fact]
    public void TryUnmappedMarkersPlacesALooselyLinkedMarker()
    {
        using (MainForm form = Open(Simulate()))
        {
            Press(form, "btnDataGroup");
            Press(form, "btnGroupProcess");
            string view = Press(form, "btnMarkerInsert");
            string[][] map = Blocks(view).Single(block => block.Key.StartsWith("Group 1 ")).Value;
            int place = Array.FindIndex(map, line => line[0] == "loose");
            // loose must sit at one end of chromosome a's map, next to a8.
            Assert.True(place == 0 && map[1][0] == "a8" || place == 8 && map[7][0] == "a8");
            // Its gap to a8 must fall near the simulated 40 cM.
            Assert.InRange(Math.Abs(double.Parse(map[place][1]) - double.Parse(map[place == 0 ? 1 : 7][1])), 20, 70);
            // free has no mapped partner with LOD 3 or more, so it stays unmapped.
            Assert.EndsWith("Unmapped: free", view);
            Assert.True(Find<GroupBox>(form, "groupBoxStepSix").Enabled);
        }
    }

    [Fact]
    public void ManualProcessRecomputesTheEditedMaps()
    {
        using (MainForm form = Open(Simulate()))
        {
            Press(form, "btnDataGroup");
            Press(form, "btnGroupProcess");
            TextBox view = Find<TextBox>(form, "txtView");
            List<string> lines = Press(form, "btnMarkerInsert").Split(new[] { "\r\n" }, StringSplitOptions.None).ToList();
            int a2 = lines.FindIndex(line => line.StartsWith("a2\t")), a3 = lines.FindIndex(line => line.StartsWith("a3\t"));
            string moved = lines[a2];
            // Swaps the a2 and a3 lines and deletes a5 before rebuilding.
            lines[a2] = lines[a3];
            lines[a3] = moved;
            lines.RemoveAll(line => line.StartsWith("a5\t"));
            view.Text = string.Join("\r\n", lines);
            string[][] map = Blocks(Press(form, "btnManualProcess")).Single(block => block.Key.StartsWith("Group 1 ")).Value;
            string[] names = map.Select(line => line[0]).ToArray();
            Assert.Equal(8, names.Length);
            // a3 comes before a2 exactly when a1 comes before a4, which checks the swap in either
            // map direction.
            Assert.True(Array.IndexOf(names, "a3") < Array.IndexOf(names, "a2") == Array.IndexOf(names, "a1") < Array.IndexOf(names, "a4"));
            Assert.DoesNotContain("a5", names);
            Assert.Contains("Group 1 map 1: 8 markers, " + map.Last()[1] + " cM", view.Text);

            string edited = view.Text;
            view.Text = edited.Replace("a4\t", "a44\t");
            // An unknown name must raise the error and leave the edited text untouched.
            Assert.Equal("\"a44\" is not a marker of the data", ErrorShownBy(() => Find<Button>(form, "btnManualProcess").PerformClick()));
            Assert.Equal(edited.Replace("a4\t", "a44\t"), view.Text);

            view.Text = edited;
            // Inserting after the manual step keeps the user's swapped order, since insertion
            // never moves markers already mapped.
            names = Blocks(Press(form, "btnMarkerInsert")).Single(block => block.Key.StartsWith("Group 1 ")).Value.Select(line => line[0]).ToArray();
            Assert.True(Array.IndexOf(names, "a3") < Array.IndexOf(names, "a2") == Array.IndexOf(names, "a1") < Array.IndexOf(names, "a4"));
        }
    }
}
