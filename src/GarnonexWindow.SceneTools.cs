/*
 * A partial WPF window class whose handlers drive the running 3ds Max scene, mostly by building
 * MAXScript text and passing it to MaxscriptSDK.ExecuteMaxscriptCommand. User-typed names and
 * picked paths are spliced into quoted MAXScript literals through EscapeMaxscriptString. Some
 * state is shared across handlers: the layer name CAD_Renderbus links PasteCad_Click and
 * CheckBox_CADLINE, and Top_Asset_File must be set by Get_Top_Asset_File_Click before
 * Create_Top_Click can merge it. GARNONEX_MAX_START loads the assembly inside Max, stores the
 * window in the MAXScript global RayDLL_RUN and opens it through MAX_SHOW. The material thumbnail
 * script later reaches back into the window through that same global.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;



using Microsoft.Win32;

using ManagedServices; 



namespace Garnonex
{
    public partial class GarnonexWindow : Window

    {
        /// <summary>
        /// Asks PathSDK for Max's startup-scripts folder; nothing here adds a trailing separator to
        /// the result.
        /// </summary>
        public static string getmaxscriptDir()
        {
            return PathSDK.GetDirectoryPath(PathSDK.DirectoryID.MAXStartupScripts);
        }

        private void PasteMax_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("还未添加功能");
        }

        private void PasteCad_Click(object sender, RoutedEventArgs e)
        {
            // The checkbox is disabled before the import script is sent and enabled again once the
            // call returns.
            Display_CADLINE.IsEnabled = false;
            // The script first snapshots every scene object. It then keeps the .dwg in the temp
            // folder with the largest CreationTime.ToBinary(), which is the newest file, and
            // imports it without a prompt. The objects present afterwards, minus the snapshot, are
            // the imported nodes. These go onto the CAD_Renderbus layer, which is created if it is
            // missing, and that layer is frozen. If the temp folder holds no .dwg, nothing is
            // imported and no node moves. Each layer deletion is wrapped in try, so a layer the
            // call refuses does not stop the loop.
            MaxscriptSDK.ExecuteMaxscriptCommand(@"(
allObjects = if objects.count > 0 then objects as Array else #()	


DirInfo = DotNetObject ""System.IO.DirectoryInfo"" sysInfo.tempdir

CAD_Filelist = DirInfo.GetFiles ""*.dwg""

CAD_LIST= #()
for CAD in CAD_Filelist where CAD_LIST.count == 0 or CAD_LIST[2] < CAD.CreationTime.ToBinary() do 
(
	CAD_LIST = #(CAD.FullName, CAD.CreationTime.ToBinary())
)
-- format ""________%\n"" CAD_LIST


if CAD_LIST.count != 0 then
(
	try(
		if not importFile CAD_LIST[1] #noPrompt then
		(
			messagebox ""无法识别比当前版本高的cad文件""
		)
	)catch(getCurrentException())
)
else
(
	
)


if (LayerManager.getLayerFromName ""CAD_Renderbus"") != undefined then 
(
	theLayer = LayerManager.getLayerFromName ""CAD_Renderbus""
)
else 
(
	theLayer = Layermanager.newLayerFromName ""CAD_Renderbus""
)
	
	
imDWG = if objects.count > 0 then objects as Array else #()

for o in allObjects do 
(
	if (i = findItem imDWG o) > 0 do
	(
		deleteItem imDWG i	
	)
)
	

imLays = for i = 0 to layerManager.count-1 collect (layerManager.getLayer i).name
	
	
for ii in imDWG do
(
	theLayer.addnode ii
	theLayer.isfrozen = true
)

for i = layerManager.count-1 to 0 by -1 do 
(
	try(
			
			LayerManager.deleteLayerByName (layerManager.getLayer i).name
		
		)catch()
)
for lay in imLays do 
(
	try(
		
			LayerManager.deleteLayerByName lay
		
		)catch()
)
)");
            Display_CADLINE.IsEnabled = true;
        }

        /// <summary>
        /// A tick unfreezes the layer that PasteCad_Click puts the CAD lines on, so that they can
        /// be picked; no tick freezes it again.
        /// </summary>
        private void CheckBox_CADLINE(object sender, RoutedEventArgs e)
        {
            // Only an explicit tick unfreezes the layer; unticked or null gives "true". For
            // example, a tick sends "...isfrozen = false".
            string frozen = Enabled_CADLINE.IsChecked == true ? "false" : "true";
            // The catch covers the case where PasteCad_Click has not yet created the layer, so the
            // lookup yields undefined.
            MaxscriptSDK.ExecuteMaxscriptCommand(@"try((LayerManager.getLayerFromName ""CAD_Renderbus"").isfrozen = " + frozen + ")catch()");
        }

        /// <summary>
        /// Gives each selected shape, such as the CAD lines, an Extrude modifier of the given
        /// height; 0 leaves a capped plate.
        /// </summary>
        private static void Extrude_Selected_Shapes(int height)
        {
            // The int is concatenated straight into the modifier call, so 2800 becomes "Extrude
            // amount:2800 capStart:on capEnd:on". Only selected objects whose superclass is shape
            // get the modifier.
            MaxscriptSDK.ExecuteMaxscriptCommand(@"try(
	for s in selection where superclassof s == shape do addModifier s (Extrude amount:" + height + @" capStart:on capEnd:on)
)catch()");
        }

        private void One_wall_Button_Click(object sender, RoutedEventArgs e)
        {
            // The wall, door and floor buttons differ only in the amount passed: 2800, 2100 or 0,
            // in scene units.
            Extrude_Selected_Shapes(2800);
        }

        private void One_door_Button_Click(object sender, RoutedEventArgs e)
        {
            Extrude_Selected_Shapes(2100);
        }

        private void One_floor_Button_Click(object sender, RoutedEventArgs e)
        {
            Extrude_Selected_Shapes(0);
        }

        /// <summary>
        /// Stays null until a file is picked; Create_Top_Click refuses to run while it is null or
        /// empty.
        /// </summary>
        private string Top_Asset_File;

        private void Get_Top_Asset_File_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog();
            // The path is kept only when InitialDialog returns true, so a cancelled dialog leaves
            // the previous pick in place.
            if (InitialDialog(openFileDialog, "Open", "Max files (*.max)|*.max"))
            {
                Top_Asset_File = openFileDialog.FileName;
            }
        }

        /// <summary>
        /// Merges the picked ceiling file into the scene with its objects selected.
        /// </summary>
        private void Create_Top_Click(object sender, RoutedEventArgs e)
        {
            // Without a picked file the merge would be sent an empty path, so the user is told to
            // pick one first.
            if (string.IsNullOrEmpty(Top_Asset_File))
            {
                MessageBox.Show("请先选择吊顶文件");
                return;
            }
            // The escaped path sits inside a quoted MAXScript literal, and #select leaves the
            // merged objects as the current selection.
            MaxscriptSDK.ExecuteMaxscriptCommand(@"mergeMAXFile """ + EscapeMaxscriptString(Top_Asset_File) + @""" #select");
        }

        private void One_KeyCondole_Expanded(object sender, RoutedEventArgs e)
        {
            Post_info_to_server("KeyCondole");
        }



        public void MAX_SHOW(string rollout_info)
        {
            // Expects "left,top" in pixels; "50,150" puts the window at Left 50 and Top 150. A
            // missing comma or non-integer part makes int.Parse or the index throw before Show is
            // reached.
            string[] rollout_info_list = rollout_info.Split(',');
            int left = int.Parse(rollout_info_list[0]);
            int top = int.Parse(rollout_info_list[1]);
            this.WindowStartupLocation = WindowStartupLocation.Manual;
            this.Left = left;
            this.Top = top;
            this.Show();
            // The loading report goes out only after the window is shown.
            Post_info_to_server("User_Loading");

        }

        /// <summary>
        /// 初始化变量的软件的dll
        /// </summary>
        public static void GARNONEX_MAX_START()
        {
            // Any previous RayDLL_RUN is disposed or closed inside try, so a first run with no
            // instance is harmless. The dll under scripts\Garnonex is read into memory and loaded
            // from those bytes, and a new window is stored in RayDLL_RUN. get_pos joins the time
            // slider's x with the command panel's y, for example "40,155". When the panel cannot
            // be found it falls back to a fixed Box2. Any error shows the window at "50,150"
            // instead.
            MaxscriptSDK.ExecuteMaxscriptCommand(@"
try(RayDLL_RUN.Dispose())catch()
try(RayDLL_RUN.close())catch()

Garnonex_dllpath = ((getdir #scripts) +@""\Garnonex\Garnonex.dll"")
Load_Garnonexdll = (dotnetClass ""System.Reflection.Assembly"").Load((dotnetClass ""System.Io.File"").ReadAllBytes(Garnonex_dllpath))
Global RayDLL_RUN = Load_Garnonexdll.CreateInstance(""Garnonex.GarnonexWindow"")

try(
fn get_pos = (
	try(
		local A = (windows.getWindowPos (windows.getchildhwnd #max ""Command Panel"")[1])
		local B = (windows.getWindowPos (windows.getchildhwnd #max ""TimeSlider"")[1])
	)catch()

	if ((sysinfo.GetMaxLanguage())[3]) == ""ENU"" then
	(
		local A = (windows.getWindowPos (windows.getchildhwnd #max ""Command Panel"")[1])
		local B = (windows.getWindowPos (windows.getchildhwnd #max ""TimeSlider"")[1])
	)
	else if ((sysinfo.GetMaxLanguage())[3]) == ""CHS"" then
	(
		local A = (windows.getWindowPos (windows.getchildhwnd #max ""命令面板"")[1])
		local B = (windows.getWindowPos (windows.getchildhwnd #max ""TimeSlider"")[1])

	)

	if A == undefined then
	(
		local A = (Box2 40 155 368 835)
		local B = (windows.getWindowPos (windows.getchildhwnd #max ""TimeSlider"")[1])
	)
	return ((B.x as string)+"",""+(A.y as string))
)
get_pos()

RayDLL_RUN.MAX_SHOW(get_pos())

)catch(RayDLL_RUN.MAX_SHOW(""50,150""))
");
        }

        private void Open_ALLGROUP_Click(object sender, RoutedEventArgs e)
        {
            // Gathers visible, unfrozen group heads from the selection, or from every object when
            // nothing is selected, and opens the ones still closed. The recursive call gets the
            // now-open heads, finds none left and returns.
            MaxscriptSDK.ExecuteMaxscriptCommand(@"try(
	fn notHiddenOrFrozen obj = not (obj.isHidden or obj.isFrozen)

	fn openAllGroups obj =
	(
		sourceObj = for i in obj where not isOpenGroupHead i collect i
		if sourceObj.count != 0 then for o in sourceObj do setGroupOpen o true else return true
		for j in 1 to sourceObj.count do openAllGroups sourceObj
	)

	if selection.count != 0 then
	(
		obj = for i in selection where notHiddenOrFrozen i and isGroupHead i collect i
	)
	else
	(
		obj = for i in objects where notHiddenOrFrozen i and isGroupHead i collect i
	)
	openAllGroups obj

)catch()");
        }

        private void Close_ALLGROUP_Click(object sender, RoutedEventArgs e)
        {
            // Mirrors Open_ALLGROUP_Click: the same head filter is used, but only heads that are
            // open get closed, and the recursion stops once none remain open.
            MaxscriptSDK.ExecuteMaxscriptCommand(@"try(
	
fn notHiddenOrFrozen obj = not (obj.isHidden or obj.isFrozen)
	
fn closeAllGroups obj =
(
	sourceObj = for i in obj where isOpenGroupHead i collect i
	if sourceObj.count != 0 then for o in sourceObj do setGroupOpen o false else return true
	for j in 1 to sourceObj.count do closeAllGroups sourceObj
)

if selection.count != 0 then
(
	obj = for i in selection where notHiddenOrFrozen i and isGroupHead i collect i
)
else 
(
	obj = for i in objects where notHiddenOrFrozen i and isGroupHead i collect i

)
closeAllGroups obj

)catch()");
        }


        // xaml後端功能代碼
        #region  场景 优化到选择节点优化附近

        public double Value
        {
            // The property itself does no clamping; the range checks live only in the up and down
            // handlers.
            get { return numericValue; }
            set
            {
                numericValue = value;
            }
        }



        /// <summary>
        /// As auto-properties these three start at 0 until they are assigned.
        /// </summary>
        public double Increment { get; set; }
        public double MaxValue { get; set; }
        public double MinValue { get; set; }


        private void UpButton_Click(object sender, RoutedEventArgs e)
        {

            double newValue = Value + Increment;

            // Clamps at the top. With Value 9, Increment 2 and MaxValue 10, 11 exceeds the limit
            // and Value becomes 10.
            if (newValue > MaxValue)
            {
                Value = MaxValue;
            }
            else
            {
                Value = newValue;
            }
        }

        private void DownButton_Click(object sender, RoutedEventArgs e)
        {

            double newValue = Value - Increment;
            // Clamps at the bottom. With Value 1, Increment 2 and MinValue 0, -1 is below the
            // limit and Value becomes 0.
            if (newValue < MinValue)
            {
                Value = MinValue;
            }
            else
            {
                Value = newValue;
            }
            MessageBox.Show("11111111222222222222");

        }

        private void ValueText_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
        #endregion

        private void Button_Click(object sender, RoutedEventArgs e)
        {

            double subdivs = 12;
            // 12 is written as "12", and the text after it on that line is a MAXScript comment.
            // Only materials that are VRayMtl get their reflection and refraction subdivs set, and
            // only when the production renderer's class is vray.
            MaxscriptSDK.ExecuteMaxscriptCommand(@"Vray_MtlSubdiv_Value = " + subdivs.ToString() + @"--Vray_MtlSubdiv_Value = 13

fn vrMatSubdivs = (
	
	if (classof renderers.production) == vray then
	(
		for allmat in scenematerials do
		(
			if (superclassof allmat) == material then
			(
				if  (classof allmat) == VRayMtl then
				(
					allmat.reflection_subdivs = Vray_MtlSubdiv_Value
		
					allmat.refraction_subdivs = Vray_MtlSubdiv_Value
				)
			)
		)
	)
)

try(
	Vray_MtlSubdiv_Value as integer
	vrMatSubdivs()
)catch()");



        }

        private static string EscapeMaxscriptString(string text)
        {
            if (text == null)
            {
                return "";
            }
            // Backslashes are doubled before quotes are escaped. Otherwise the backslash added in
            // front of each quote would itself be doubled. For example, C:\a"b becomes C:\\a\"b.
            return text.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        private void Rename_Model_Click(object sender, RoutedEventArgs e)
        {
            // Names get a counter suffix that starts at 0, so "Wall" yields Wall0, Wall1 and so
            // on. When nothing is selected, every object in the scene is renamed.
            string newName = EscapeMaxscriptString(Rename_TextBox.Text);
            MaxscriptSDK.ExecuteMaxscriptCommand(@"
Fn Ray_Rename Text_name = (
	
	obj_name_count = 0
	if selection.count != 0 then
	(
		for obj in selection do 
		(
			obj.name = Text_name+(obj_name_count as string)
			obj_name_count+=1
		)
		
	)
	else
	(
		for obj in objects do
		(
			obj.name = Text_name+(obj_name_count as string)
			obj_name_count+=1
		)
	)
	
)

 Ray_Rename """ + newName + @"""");



        }

        private void Rename_Mtl_Click(object sender, RoutedEventArgs e)
        {
            // The material panel is collapsed before any names change.
            Material_Management_Expander.IsExpanded = false;
            string newName = EscapeMaxscriptString(Rename_TextBox.Text);

            // With Radio 1 the script renames each scene material whose superclass is material.
            // Any other value renames Material Editor slots 1 to 24. Both add "_" and a counter,
            // so "Mat" gives Mat_0, Mat_1 and so on.
            string renameMtlScript = @"Fn Ray_RenameMtl Text_name  Radio= (
	
	local Mtl_count = 0
	
	if Radio == 1 then
	(
		for allmat in scenematerials do
		(
			if (superclassof allmat) == material then
			(
				allmat.name = Text_name + ""_"" +(Mtl_count as string)
				Mtl_count+=1
			)
			
		)
	)
	else
	(
		for  i = 1 to 24 do
		(
			meditMaterials[i].name = Text_name+ ""_"" +(Mtl_count as string)
			Mtl_count+=1
		)
		
	)
)

";

            // A tick on Rename_Mtl_Edit selects scene materials (1); anything else, including
            // null, selects the editor slots (2).
            if (Rename_Mtl_Edit.IsChecked == true)
            {
                MaxscriptSDK.ExecuteMaxscriptCommand(renameMtlScript + @" Ray_RenameMtl """ + newName + @""" 1 ");
            }
            else
            {
                MaxscriptSDK.ExecuteMaxscriptCommand(renameMtlScript + @" Ray_RenameMtl """ + newName + @""" 2 ");
            }


        }
        #region  材质工具
        private void Vray_MtlSubdiv_Button_Click(object sender, RoutedEventArgs e)
        {
            // The value goes in as a quoted string and is converted with "as integer" inside the
            // script. Each material's assignment sits in its own try, so one failure skips only
            // that material.
            string subdivs = Vray_MtlSubdiv_Value.Value.ToString();
            MaxscriptSDK.ExecuteMaxscriptCommand(@"Fn vrMatSubdivs  Subvalue= (
	
	if (classof renderers.production) == vray then
	(
		for allmat in scenematerials do
		(
			if (superclassof allmat) == material then
			(
				if  (classof allmat) == VRayMtl then
				(
					try(
						allmat.reflection_subdivs = Subvalue as integer 
			
						allmat.refraction_subdivs = Subvalue as integer 
					)catch()
				)
			)
		)
	)
)

 vrMatSubdivs "" "
+ subdivs + "\"");
        }

        private void Corona_MtlSubdiv_Button_Click(object sender, RoutedEventArgs e)
        {
            // Sends the same script as the V-Ray button, with its value taken from
            // Cr_MtlSubdiv_Value.
            string subdivs = Cr_MtlSubdiv_Value.Value.ToString();
            MaxscriptSDK.ExecuteMaxscriptCommand(@"Fn vrMatSubdivs  Subvalue= (
	
	if (classof renderers.production) == vray then
	(
		for allmat in scenematerials do
		(
			if (superclassof allmat) == material then
			(
				if  (classof allmat) == VRayMtl then
				(
					try(
						allmat.reflection_subdivs = Subvalue as integer 
			
						allmat.refraction_subdivs = Subvalue as integer 
					)catch()
				)
			)
		)
	)
)

 vrMatSubdivs "" "
+ subdivs + "\"");
        }
        #endregion

        #region 灯光工具

        private void ON_lights_Click(object sender, RoutedEventArgs e)
        {
            // With a selection, only selected objects whose superclass is light are switched. A
            // selection that holds no light changes nothing and does not fall back to all lights.
            // Each light tries .on first and then .enabled.
            MaxscriptSDK.ExecuteMaxscriptCommand(@"fn Ray_One_on_light = (
	
	if selection.count != 0 then
	(
		for all_obj in selection do
		(
			if (superclassof all_obj) ==  light then
			(
				for lig in all_obj do
				(
					try(lig.on = on)catch(try(lig.enabled = on)catch())
				)
			)
		)
	)
	else
	(
		for lig in lights do
		(
			try(lig.on = on)catch(try(lig.enabled = on)catch())
		)
	)
)

Ray_One_on_light()
");
        }

        private void OFF_lights_Click(object sender, RoutedEventArgs e)
        {
            // Same selection rules as ON_lights_Click, with off in place of on.
            MaxscriptSDK.ExecuteMaxscriptCommand(@"
fn Ray_One_off_light = (
	
	if selection.count != 0 then
	(
		for all_obj in selection do
		(
			if (superclassof all_obj) ==  light then
			(
				for lig in all_obj do
				(
					try(lig.on = off)catch(try(lig.enabled = off)catch())
				)
			)
		)
	)
	else
	(
		for lig in lights do
		(
			try(lig.on = off)catch(try(lig.enabled = off)catch())
		)
	)
)

Ray_One_off_light()
");
        }
        #endregion



        #region  系统设置
        private void Display_CADLINE_Checked(object sender, RoutedEventArgs e)
        {

            // Only the ticked and unticked states set the MAXScript global; a null state leaves it
            // as it was.
            if (Display_CADLINE.IsChecked == true)
            {
                MaxscriptSDK.ExecuteMaxscriptCommand(@"global Ray_CAD_Display_CADLINE = True");
            }
            if (Display_CADLINE.IsChecked == false)
            {
                MaxscriptSDK.ExecuteMaxscriptCommand(@"global Ray_CAD_Display_CADLINE = False");
            }
        }

        #region 預設
        private void Save_Render_Pre_Click(object sender, RoutedEventArgs e)
        {
            // The preset folder is created with all:true, so missing parents are made as well. The
            // typed name is escaped and used as the file name inside that folder.
            MaxscriptSDK.ExecuteMaxscriptCommand(@"if not (Doesfileexist (""C:\\Renderbus\\RenderPreset"")) then
(
	makedir (""C:\\Renderbus\\RenderPreset"") all:true
)
 renderpresets.SaveAll 0 (""C:\\Renderbus\\""+@""RenderPreset\""+""" + EscapeMaxscriptString(Render_Pre_text.Text) + "\")");
        }
        private void Render_Pre_ComboBox(object sender, EventArgs e)
        {
            Render_Pre.Items.Clear(); //加载到comboBox前先做清空 

            // Before any preset is saved the folder does not exist, and the list stays empty.
            DirectoryInfo folder = new DirectoryInfo(Renderbus_path() + @"RenderPreset");
            if (!folder.Exists) return;
            foreach (FileInfo file in folder.GetFiles())
            {
                // Only file names are listed; Delete and Load combine the chosen name with the
                // folder again.
                Render_Pre.Items.Add(file.Name);

            }
        }

        private void Delete_Render_Pre_Click(object sender, RoutedEventArgs e)
        {
            // With empty text the combined path is the folder itself, which File.Exists reports as
            // false, so nothing is deleted.
            string preset = Path.Combine(Renderbus_path() + @"RenderPreset", Render_Pre.Text);
            if (File.Exists(preset))
            {
                File.Delete(preset);
            }
            // The list entries are the name strings added by Render_Pre_ComboBox, so removing by
            // text drops the matching entry.
            Render_Pre.Items.Remove(Render_Pre.Text);
        }

        private void Load_Render_Pre_Click(object sender, RoutedEventArgs e)
        {
            // Loads the preset file whose name is in the combo box text, using the same fixed
            // folder that Save_Render_Pre_Click writes to.
            MaxscriptSDK.ExecuteMaxscriptCommand(@" renderpresets.LoadAll 0 (""C:\\Renderbus\\""+@""\RenderPreset\""+""" + EscapeMaxscriptString(Render_Pre.Text) + "\")");
        }
        #endregion

        #region  场景清理工具
        private void One_Scene_Cleanup_Click(object sender, RoutedEventArgs e)
        {
            // Each ticked box sends its own script, in this order, and each script swallows its
            // own errors. This one deletes objects whose class name matches *miss*, a match that
            // ignores case by default.
            if (Clean_LJ.IsChecked == true)
            {

                MaxscriptSDK.ExecuteMaxscriptCommand(@"			try (
				for obj in objects where matchpattern ((classof obj) as string) pattern:""*miss*"" do ( 
					delete obj
				)
			) catch ()");
            }
            if (Clean_MissMap.IsChecked == true)
            {
                // The first pass blanks the filename of every bitmap texture whose path resolves
                // to one listed in szMissingFiles. The second collects the owners of
                // missing_texturemap instances and sets each of their properties that holds one to
                // undefined.
                MaxscriptSDK.ExecuteMaxscriptCommand(@"	fn pruneBitMapOne = (
		try (
			szMissingFiles = #()
			
			enumerateFiles missingFilesFn szMissingFiles  #missing

			for i in szMissingFiles do 
			(
				for b in (getClassInstances bitmapTexture) do 	
				(						
					if (pathConfig.pathsResolveEquivalent b.filename i) do
					(																				
						b.filename = """"
					
					)
				)		
			)

			return szMissingFiles.count
		) catch ()
	)
	pruneBitMapOne()
	
	fn pruneBitMapTwo = (
		try (
			szMissing = #()
			for b in (getClassInstances missing_texturemap asTrackViewPick:true) where b != undefined do appendIfUnique szMissing b.client					 					
			
			for b in szMissing where b != undefined do 
			(
				bProp = getPropNames b
				for a in bProp do
				(
					p = getProperty b a
					if classOf p == missing_texturemap do try setProperty b a undefined catch()
				)
			)
			return szMissing.count
		) catch ()
	)
	pruneBitMapTwo()");
            }
            if (Clean_None.IsChecked == true)
            {

                MaxscriptSDK.ExecuteMaxscriptCommand(@"");
            }
            if (Clean_Map.IsChecked == true)
            {

                // Frees the bitmaps that are loaded for the scene.
                MaxscriptSDK.ExecuteMaxscriptCommand(@"freeSceneBitmaps()");
            }
            if (Clean_Particle.IsChecked == true)
            {

                // Deletes the nodes whose names begin with "particle view".
                MaxscriptSDK.ExecuteMaxscriptCommand(@"			try
			(
				(delete $""particle view*"")
			) catch ()");
            }
            if (Clean_Collision.IsChecked == true)
            {

                MaxscriptSDK.ExecuteMaxscriptCommand(@"			try
			(
				reactor.clearStoredCollisions()	
			) catch ()");
            }

            // The completion message appears whatever was ticked, even if every script failed
            // silently.
            MessageBox.Show("清理完成");

        }

        private void One_Scene_Optimize_Click(object sender, RoutedEventArgs e)
        {
            // Runs garbage collection, then clears the undo buffer, so the user can no longer undo
            // earlier steps, and then frees scene bitmaps.
            MaxscriptSDK.ExecuteMaxscriptCommand(@"gc()
clearUndoBuffer()
freeSceneBitmaps()");
            MessageBox.Show("优化完成");
        }

        private void Clean_Select_All_Click(object sender, RoutedEventArgs e)
        {
            // All seven boxes follow Clean_Select_All; a null state falls to the else branch and
            // clears them all.
            if (Clean_Select_All.IsChecked == true)
            {
                Clean_LJ.IsChecked = true;
                Clean_MissMap.IsChecked = true;
                Clean_Scene_cache.IsChecked = true;
                Clean_None.IsChecked = true;
                Clean_Map.IsChecked = true;
                Clean_Particle.IsChecked = true;
                Clean_Collision.IsChecked = true;
            }
            else
            {
                Clean_LJ.IsChecked = false;
                Clean_MissMap.IsChecked = false;
                Clean_Scene_cache.IsChecked = false;
                Clean_None.IsChecked = false;
                Clean_Map.IsChecked = false;
                Clean_Particle.IsChecked = false;
                Clean_Collision.IsChecked = false;
            }
        }
        #endregion


        #endregion

        #region 材质管理
        private void Scene_Mtl_UI()
        {
            // The 200 ms pause runs on the worker thread, so the loading indicator the click
            // handler made visible can be drawn before the script occupies the dispatcher.
            Thread.Sleep(200);
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate
            {
                // GetMaterialThumbnail renders the material in editor slot mMatIdx (0-based) as a
                // large postage stamp. It strips | & # * : ? \ / from the name and saves
                // N-R-name.bmp under the Material folder. Rows are size*3 bytes, swapped from BGR
                // to RGB and written upward: with size 4, the first row lands at y 3. Each scene
                // material is placed into slot 1, overwriting it, and then rendered from index 0.
                // The list box is located by walking RayDLL_RUN's visual tree by position and
                // name, so a layout change there breaks the lookup silently.
                MaxscriptSDK.ExecuteMaxscriptCommand(@"try(

fn GetMaterialThumbnail mMatIdx MtlNum=
(
	mSize = (dotnetclass ""Autodesk.Max.PostageStampSize"").Large
	iGlobal = (dotnetClass ""Autodesk.Max.GlobalInterface"").Instance

	if iGlobal != undefined do
	(
		iMaterial = iGlobal.CoreInterface.GetMtlSlot mMatIdx
		
		if iMaterial != undefined do
		(
			pStamp = iMaterial.CreatePStamp mSize true
			bytes = pStamp.Image
			size = pStamp.Width
			
			
			R_bitmap_name = (substituteString  iMaterial.name  ""|"" """")
			R_bitmap_name = (substituteString  R_bitmap_name  ""&"" """")
			R_bitmap_name = (substituteString  R_bitmap_name  ""#"" """")
			R_bitmap_name = (substituteString  R_bitmap_name  ""*"" """")
			R_bitmap_name = (substituteString  R_bitmap_name  "":"" """")
			R_bitmap_name = (substituteString  R_bitmap_name  ""?"" """")
			R_bitmap_name = (substituteString  R_bitmap_name  ""\\"" """")
			R_bitmap_name = (substituteString  R_bitmap_name  ""/"" """")
			
			bm = bitmap size size filename:(@""C:\Renderbus\Material\""+ (MtlNum as string)+""-R-""+R_bitmap_name+"".bmp"")

			step = size*3
			for y = 1 to bytes.count by step do
			(
				row = for x = y to (y+step-1) by 3 collect [bytes[x+2], bytes[x+1], bytes[x]]
				setpixels bm [0, size-=1] row
			)
			pStamp.Dispose()
			iMaterial.Dispose()
			
-- 			display bm
			save bm gamma:1.0
			close bm
		)
		

		append Ray_Scene_Mtl_list meditMaterials[mMatIdx+1]
		append Ray_Scene_MtlMap_list bm.filename
	)
	return bm
)


for i =  0 to RayDLL_RUN.Content.Children.item[2].Items.Item[1].Content.Content.Children.count-1 do
(
-- 	print RayDLL_RUN.Content.Children.item[2].Items.Item[1].Content.Content.Children.item[i].name
	if  RayDLL_RUN.Content.Children.item[2].Items.Item[1].Content.Content.Children.item[i].name == ""Material_Management_Expander"" then
	(
		for ii = 0 to RayDLL_RUN.Content.Children.item[2].Items.Item[1].Content.Content.Children.item[i].Content.Children.count-1 do
		(
-- 			print RayDLL_RUN.Content.Children.item[2].Items.Item[1].Content.Content.Children.item[i].Content.Children.item[ii].name
			if  RayDLL_RUN.Content.Children.item[2].Items.Item[1].Content.Content.Children.item[i].Content.Children.item[ii].name == ""ListBox_Material_Copy"" then
			(
				Global RMS_Material_Management =  RayDLL_RUN.Content.Children.item[2].Items.Item[1].Content.Content.Children.item[i].Content.Children.item[ii]
			)
			
		)
	)
	
)



RMS_Material_Management.Items.Clear()
Global Ray_Scene_Mtl_list = #()
Global Ray_Scene_MtlMap_list = #()
S_mtl_Num = 0
for allmat in scenematerials do
(
	if (superclassof allmat) == material then
	(
		meditMaterials[1] = allmat
		GetMaterialThumbnail 0 S_mtl_Num
		S_mtl_Num+=1
	)

)

for i in Ray_Scene_MtlMap_list do
(
	RayDLL_RUN.Get_MaxMaterial_Map(i)
)

)catch()

");


                // Runs on the dispatcher after the script returns, hiding the loading indicator
                // and enabling the list button again.
                this._loading.Visibility = System.Windows.Visibility.Collapsed;
                Scene_Mtl_list.IsEnabled = true;
                return;
            }));
        }
        private async void Scene_Mtl_list_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The work is marshalled back onto the dispatcher, so the folder reset and UI
                // changes still run on the UI thread. The Material folder is deleted with its
                // contents and recreated empty, so no stale thumbnails remain.
                await Task.Run(() => { this.Dispatcher.Invoke((Action)(() =>
                {
                    if (Directory.Exists(@"C:\Renderbus\Material"))
                    {
                        Directory.Delete(@"C:\Renderbus\Material", true);

                    }
                    Directory.CreateDirectory(@"C:\Renderbus\Material");
                    ListBox_Material_Copy.Items.Clear();
                    this._loading.Visibility = System.Windows.Visibility.Visible;
                    return;
                })); });
            }

            catch
            {
                MessageBox.Show("12221");
            }

            // Thumbnail generation starts only after the folder is reset. The thread's first step
            // is the sleep, and the script itself is then invoked on the dispatcher.
            Thread thread = new Thread(Scene_Mtl_UI);
            thread.Start();
        }
        #endregion
    }
}
