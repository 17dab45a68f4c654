/*
 * Runs the window: on load it reads every arcana's CSV into one persona list, fills the arcana and
 * name drop-downs, and builds the Spread used for every calculation. Two parallel groups of boxes
 * work the same way: a two-persona group (A, B, Result) and a three-persona group (TA, TB, TC,
 * TResult). Picking an arcana narrows its name box to that arcana. Picking a name syncs the arcana
 * box and, once all inputs are set, recomputes the result through Spread. The search buttons run
 * the reverse lookup for the chosen result and show the combinations in one shared grid.
 */
using CsvHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PersonaQSpreadSim
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set once in Window_Loaded and shared by every name box and by the Spread, so handlers
        /// rely on loading having finished.
        /// </summary>
        private List<Persona> gPersonaList = null;
        private Spread gSpread = null;

        public MainWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Must run first, because both the name boxes and the Spread below take this list.
            gPersonaList = ReadPersonaList();

            // ペルソナ検索の入力項目
            comboBox_A_Arcana.ItemsSource = Enum.GetValues(typeof(Arcana));
            // Every name box starts with the full list; choosing an arcana later replaces it with
            // a filtered view.
            comboBox_A_Name.ItemsSource = gPersonaList;
            comboBox_B_Arcana.ItemsSource = Enum.GetValues(typeof(Arcana));
            comboBox_B_Name.ItemsSource = gPersonaList;
            comboBox_Result_Arcana.ItemsSource = Enum.GetValues(typeof(Arcana));
            comboBox_Result_Name.ItemsSource = gPersonaList;
            // ペルソナ検索の追加項目
            comboBox_TA_Arcana.ItemsSource = Enum.GetValues(typeof(Arcana));
            comboBox_TA_Name.ItemsSource = gPersonaList;
            comboBox_TB_Arcana.ItemsSource = Enum.GetValues(typeof(Arcana));
            comboBox_TB_Name.ItemsSource = gPersonaList;
            comboBox_TC_Arcana.ItemsSource = Enum.GetValues(typeof(Arcana));
            comboBox_TC_Name.ItemsSource = gPersonaList;
            comboBox_TResult_Arcana.ItemsSource = Enum.GetValues(typeof(Arcana));
            comboBox_TResult_Name.ItemsSource = gPersonaList;

            // スプレッド内部データの作成
            gSpread = new Spread(gPersonaList);

            // タイトルにビルド日時を追加
            System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            // Reads a build stamp from the assembly version: Build counts days after 2000/1/1 and
            // Revision counts two-second steps, so Build 100 with Revision 1800 gives 2000/04/10
            // 01:00:00.
            Version myVersion = myAssembly.GetName().Version;
            DateTime buildDt = DateTime.Parse("2000/1/1");
            buildDt = buildDt.AddDays(myVersion.Build);
            buildDt = buildDt.AddSeconds(myVersion.Revision * 2);
            this.Title += " build:" + buildDt.ToString("yyyy/MM/dd HH:mm:ss");
        }

        /// <summary>
        /// Loads arcanas 0 through 20 in order, one file each, so the combined list is grouped by
        /// arcana in numeric order; a missing or unreadable file stops the whole load.
        /// </summary>
        private static List<Persona> ReadPersonaList()
        {
            List<Persona> ret = new List<Persona>();
            for (int index = 0; index <= 20; index++)
            {
                ret.AddRange(ReadCSV((Arcana)index));
            }
            return ret;
        }

        private static List<Persona> ReadCSV(Arcana inArcana)
        {
            // The path is relative to the working directory, for example data\5.csv for arcana 5.
            var fileName = $"data\\{(int)inArcana}.csv";
            using (var st = new System.IO.StreamReader(fileName))
            using (var reader = new CsvReader(st))
            {
                // The first row is taken as the header so the GetField calls below can find
                // columns by header text.
                reader.Read();
                reader.ReadHeader();
                List<Persona> personaList = new List<Persona>();

                while (reader.Read())
                {
                    // Lv, HP and SP are converted to int, so a blank or non-numeric cell in those
                    // columns makes the read throw.
                    int lv = reader.GetField<int>("Lv");
                    string name = reader.GetField<string>("名前");
                    int hp = reader.GetField<int>("HP");
                    int sp = reader.GetField<int>("SP");
                    string skill = reader.GetField<string>("スキル(習得Lv)");
                    string type = reader.GetField<string>("継承タイプ");
                    string comment = reader.GetField<string>("備考");
                    personaList.Add(new Persona() { Arcana = inArcana, Lv = lv, Name = name, HP = hp, SP = sp, Skill = skill, Type = type, Comment = comment });
                }
                return personaList;
            }
        }

        private void SetNameComboBoxItems(ComboBox sender, ComboBox TargetComboBox)
        {
            // The selected position is used as the arcana's integer value, which only works while
            // the box's item positions line up with enum values; with nothing selected (-1) no
            // persona matches and the name box empties.
            var arcana = sender.SelectedIndex;
            // The query is lazy, so it runs over gPersonaList whenever the name box reads its
            // items.
            var newItems = gPersonaList.Where(p => (int)p.Arcana == arcana);
            TargetComboBox.ItemsSource = newItems;
        }

        private void comboBox_A_Arcana_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetNameComboBoxItems(sender as ComboBox, comboBox_A_Name);
        }

        private void comboBox_B_Arcana_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetNameComboBoxItems(sender as ComboBox, comboBox_B_Name);
        }

        private void comboBox_Result_Arcana_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetNameComboBoxItems(sender as ComboBox, comboBox_Result_Name);
        }

        private void comboBox_TA_Arcana_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetNameComboBoxItems(sender as ComboBox, comboBox_TA_Name);
        }

        private void comboBox_TB_Arcana_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetNameComboBoxItems(sender as ComboBox, comboBox_TB_Name);
        }

        private void comboBox_TC_Arcana_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetNameComboBoxItems(sender as ComboBox, comboBox_TC_Name);
        }

        private void comboBox_TResult_Arcana_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetNameComboBoxItems(sender as ComboBox, comboBox_TResult_Name);
        }

        private void SimNormalSpread()
        {
            // Nothing is computed until both A and B hold a persona.
            if (comboBox_A_Name.SelectedItem != null && comboBox_B_Name.SelectedItem != null)
            {
                var result = gSpread.NormalSpread((Persona)comboBox_A_Name.SelectedItem, (Persona)comboBox_B_Name.SelectedItem);

                // When Spread has no answer, both result boxes are cleared so no earlier result
                // stays shown.
                if (result == null)
                {
                    comboBox_Result_Arcana.SelectedItem = null;
                    comboBox_Result_Name.SelectedItem = null;
                    return;
                }
                comboBox_Result_Arcana.SelectedItem = result.Arcana;
                // Selecting the result name also raises that box's SelectionChanged handler, which
                // sets the arcana box from the persona again.
                comboBox_Result_Name.SelectedItem = result;
            }
        }

        private void comboBox_A_Name_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null selection, as when the box is cleared or its list replaced, is ignored.
            var SelectedItem = (sender as ComboBox).SelectedItem as Persona;
            if (SelectedItem == null) return;

            // Changing the index fires the arcana box's handler, which re-filters this name box to
            // the same arcana.
            comboBox_A_Arcana.SelectedIndex = (int)SelectedItem.Arcana;
            SimNormalSpread();
        }

        private void comboBox_B_Name_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var SelectedItem = (sender as ComboBox).SelectedItem as Persona;
            if (SelectedItem == null) return;

            comboBox_B_Arcana.SelectedIndex = (int)SelectedItem.Arcana;
            SimNormalSpread();
        }

        private void comboBox_Result_Name_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var SelectedItem = (sender as ComboBox).SelectedItem as Persona;
            if (SelectedItem == null) return;

            // Only syncs the arcana; choosing a result by hand triggers no recomputation.
            comboBox_Result_Arcana.SelectedIndex = (int)SelectedItem.Arcana;
        }

        private void comboBox_TA_Name_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var SelectedItem = (sender as ComboBox).SelectedItem as Persona;
            if (SelectedItem == null) return;

            comboBox_TA_Arcana.SelectedIndex = (int)SelectedItem.Arcana;
            SimTriangleSpread();
        }

        private void comboBox_TB_Name_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var SelectedItem = (sender as ComboBox).SelectedItem as Persona;
            if (SelectedItem == null) return;

            comboBox_TB_Arcana.SelectedIndex = (int)SelectedItem.Arcana;
            SimTriangleSpread();
        }

        private void comboBox_TC_Name_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var SelectedItem = (sender as ComboBox).SelectedItem as Persona;
            if (SelectedItem == null) return;

            comboBox_TC_Arcana.SelectedIndex = (int)SelectedItem.Arcana;
            SimTriangleSpread();
        }

        private void comboBox_TResult_Name_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var SelectedItem = (sender as ComboBox).SelectedItem as Persona;
            if (SelectedItem == null) return;

            comboBox_TResult_Arcana.SelectedIndex = (int)SelectedItem.Arcana;
        }

        /// <summary>
        /// Mirrors SimNormalSpread for three inputs: all three must be set, and a null answer
        /// clears both result boxes.
        /// </summary>
        private void SimTriangleSpread()
        {
            if (comboBox_TA_Name.SelectedItem != null && 
                comboBox_TB_Name.SelectedItem != null &&
                comboBox_TC_Name.SelectedItem != null)
            {
                var result = gSpread.TriangleSpread((Persona)comboBox_TA_Name.SelectedItem, (Persona)comboBox_TB_Name.SelectedItem, (Persona)comboBox_TC_Name.SelectedItem);
                if (result == null)
                {
                    comboBox_TResult_Arcana.SelectedItem = null;
                    comboBox_TResult_Name.SelectedItem = null;
                    return;
                }
                comboBox_TResult_Arcana.SelectedItem = result.Arcana;
                comboBox_TResult_Name.SelectedItem = result;
            }
        }

        private void button_Search_Click(object sender, RoutedEventArgs e)
        {
            List<PairPersona> result;

            // The persona in the result box, or null when none is chosen, goes straight to Spread,
            // which decides what to return.
            result = gSpread.SearchNormal(comboBox_Result_Name.SelectedItem as Persona);
            if (result != null && checkbox_Filter.IsChecked == true && comboBox_A_Name.SelectedItem != null)  // 入力「A」を含む組み合わせに絞り込むチェック状態＆入力「A」が正しく入っている
            {
                // Matches by name rather than by object and keeps pairs that have the A persona in
                // either position.
                result = result.Where(p => ( p.A.Name == ( comboBox_A_Name.SelectedItem as Persona ).Name ) || ( p.B.Name == ( comboBox_A_Name.SelectedItem as Persona ).Name )).ToList();
            }
            // A null result passes through AsEnumerable unchanged, which empties the grid.
            datagrid_SearceResult.ItemsSource = result.AsEnumerable();
        }

        private void button_TSearch_Click(object sender, RoutedEventArgs e)
        {
            List<TrioPersona> result;

            result = gSpread.SearchTriangle(comboBox_TResult_Name.SelectedItem as Persona);
            if (result != null && checkbox_TFilter.IsChecked == true && comboBox_TA_Name.SelectedItem != null)  // 入力「A」を含む組み合わせに絞り込むチェック状態＆入力「A」が正しく入っている
            {
                // Only the first slot of each trio is compared with TA, unlike the pair search,
                // which checks both slots.
                result = result.Where(p => (p.A.Name == (comboBox_TA_Name.SelectedItem as Persona).Name)).ToList();
            }
            // This grid is shared with the pair search, so each search replaces the other's rows.
            datagrid_SearceResult.ItemsSource = result.AsEnumerable();
        }
    }
}
