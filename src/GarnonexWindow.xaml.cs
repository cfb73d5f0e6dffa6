/*
 * Code-behind for a WPF panel in which most handlers build a MAXScript string and run it through
 * MaxscriptSDK.ExecuteMaxscriptCommand, while a few manage list boxes, folders and an ini file on
 * the C# side. Refreshing the material list has two halves: the click empties the thumbnail folder
 * and the list on the UI thread, and a worker thread then runs a script that saves a .bmp per
 * Material Editor slot and calls Get_MaxMaterial_Map back for each file. Some scripts reach this
 * window's controls through the MAXScript global RayDLL_RUN by walking its visual tree by index or
 * name, so they depend on the XAML layout. Mtl_MouseDoubleClick reads the script global
 * Ray_Scene_Mtl_list filled during that refresh, and custom script buttons come from a
 * [UserScript] ini section that R_Add_CustomScript_Click writes and Read reads.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Drawing;
using System.Drawing.Imaging;
using Path = System.IO.Path;
using Color = System.Windows.Media.Color;
using ListBox = System.Windows.Controls.ListBox;
using ImageBrush = System.Windows.Media.ImageBrush;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Threading;
using Track = System.Windows.Controls.Primitives.Track;
using System.Windows.Controls.Ribbon;
using ManagedServices;
using CheckBox = System.Windows.Controls.CheckBox;
using System.Text.RegularExpressions;
using System.Windows.Controls.Primitives;
using Garnonex;
namespace Garnonex
{
	/// <summary>
	/// Interaction logic for GarnonexWindow.xaml
	/// </summary>
	public partial class GarnonexWindow : Window
	{
		#region 材质显示
		/// <summary>
		/// Runs on a worker thread started by Modify_Mtl_list_Click, after its reset (folder
		/// recreated, list cleared, spinner shown). The 200 ms pause lets the spinner render
		/// before this Invoke blocks the UI thread.
		/// </summary>
		private void Modify_Mtl_UI()
		{
			Thread.Sleep(200);
			// The script finds the control named ListBox_Material_Copy inside
			// Material_Management_Expander and binds it to the global RMS_Material_Management. It
			// clears that list, resets Ray_Scene_Mtl_list and Ray_Scene_MtlMap_list, and
			// thumbnails slot indices 0 to 23 with MtlNum 1 to 24. It then passes each saved file
			// path to RayDLL_RUN.Get_MaxMaterial_Map, so the list is filled in slot order.
			Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
			{

				// Each thumbnail is saved as MtlNum + "-R-" + material name, with | & # * : ? \ /
				// removed from the name; for example slot index 0 holding "Wood:01" gives
				// "1-R-Wood01.bmp". A row of Width pixels spans Width*3 bytes, the three bytes of
				// each pixel are reversed, and rows are written from the bottom up because size is
				// decremented before each setpixels. With Width 100 the step is 300, and the first
				// row lands at y 99.
				string maxscriptCmd = @"try(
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

for  i = 0 to 23 do
(
	GetMaterialThumbnail i (i+1)
)

for i in Ray_Scene_MtlMap_list do
(
	RayDLL_RUN.Get_MaxMaterial_Map(i)
)


)catch()



";
				// The call runs on the UI thread inside Invoke, and the script's own try()catch()
				// swallows its errors, so the spinner is hidden and the button re-enabled even
				// when thumbnailing fails.
				MaxscriptSDK.ExecuteMaxscriptCommand(maxscriptCmd);
				_loading.Visibility = System.Windows.Visibility.Hidden;
				Modify_Mtl_list.IsEnabled = true;
			}));
		}
		private async void Modify_Mtl_list_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Task.Run only hops off the UI thread so the awaited Dispatcher.Invoke can
				// marshal the reset back onto it. Any exception from the delete or create surfaces
				// at this await.
				await Task.Run(() =>
					{
						// Invoke waits for this reset, so it is done before the thread below starts,
						// and a failure to delete the folder reaches the catch.
						Dispatcher.Invoke(
							new Action(() =>
							{
								(sender as Button).IsEnabled = false;

								if (Directory.Exists(@"C:\Renderbus\Material"))
								{
									Directory.Delete(@"C:\Renderbus\Material", true);
								}

								

					Directory.CreateDirectory(@"C:\Renderbus\Material");
								ListBox_Material_Copy.Items.Clear();
								_loading.Visibility = System.Windows.Visibility.Visible;
							}), DispatcherPriority.Normal
						);

				});
			}
			catch
			{
				MessageBox.Show("1111");
			}

			// The worker thread starts even after the catch has shown its message, and
			// Modify_Mtl_UI is the only place that re-enables the button.
			Thread thread = new Thread(Modify_Mtl_UI);
			thread.Start();
		}
		private void Material_Manag_Expand(object sender, RoutedEventArgs e)
		{
			// This runs the same folder and list reset as the refresh click, without the spinner
			// or the script, so expanding the panel always starts from an empty list.
			if (Directory.Exists(@"C:\Renderbus\Material"))
			{
				Directory.Delete(@"C:\Renderbus\Material", true);
			}
			Directory.CreateDirectory(@"C:\Renderbus\Material");
			ListBox_Material_Copy.Items.Clear();
		}
		/// <summary>
		/// 材质Icon图生成
		/// </summary>
		/// <param name="Mtl_Map"></param>
		public void Get_MaxMaterial_Map(string Mtl_Map)
		{
			try
			{
				// A missing file is skipped, so only thumbnails the script actually saved become
				// items.
				if (File.Exists(Mtl_Map))
				{
					// The label is the text after the first "-R-" in the file name, so
					// "3-R-Glass.bmp" shows "Glass". A name without "-R-" throws on nameParts[1]
					// and is dropped by the catch.
					string[] nameParts = Regex.Split(Path.GetFileNameWithoutExtension(Mtl_Map), "-R-");

					ListBoxItem setImage = new ListBoxItem();
					setImage.Height = 65;
					setImage.Background = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));
					setImage.Content = nameParts[1];
					// The BMP is re-encoded as PNG into memory and the Bitmap is disposed, so the
					// brush reads from the stream and the file handle is released before the next
					// refresh deletes the folder.
					Bitmap bitmap = new Bitmap(Mtl_Map);
					MemoryStream ms = new MemoryStream();
					bitmap.Save(ms, ImageFormat.Png);
					bitmap.Dispose();
					ms.Position = 0;
					ImageBrush imageBrush = new ImageBrush();
					ImageSourceConverter imageSourceConverter = new ImageSourceConverter();
					imageBrush.ImageSource = (ImageSource)imageSourceConverter.ConvertFrom(ms);
					setImage.Background = imageBrush;
					//写入值
					ListBox_Material_Copy.Items.Add(setImage);
				}
			}
			catch (Exception)
			{
			}
		}
		#endregion

		#region 材质库
		/// <summary>
		/// The material library stands in MaterialLib beside the RenderPreset folder: one folder per
		/// category, holding for each material a .jpg picture and a .mat library of the same name.
		/// </summary>
		private static string MaterialLib_path()
		{
			return Renderbus_path() + "MaterialLib";
		}
		private void Material_Finishing_Expander_Expanded(object sender, RoutedEventArgs e)
		{
			// CreateDirectory does nothing when the folder exists; it lets GetDirectories run on a
			// first start with no library. Each subfolder name becomes one category entry.
			Directory.CreateDirectory(MaterialLib_path());
			Material_Mat_ComboBox.Items.Clear();
			foreach (string category in Directory.GetDirectories(MaterialLib_path()))
			{
				Material_Mat_ComboBox.Items.Add(Path.GetFileName(category));
			}
		}
		private void Material_Mat_ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			Get_Material_Mat_Click(sender, e);
		}
		/// <summary>
		/// One item a picture of the chosen category, named after the file and showing it; its Tag
		/// keeps the picture's path.
		/// </summary>
		private void Get_Material_Mat_Click(object sender, RoutedEventArgs e)
		{
			ListBox_Material_Mat.Items.Clear();
			if (Material_Mat_ComboBox.SelectedItem == null)
			{
				return;
			}
			// The combo box holds plain folder names, so ToString() gives the category, and the
			// path is rebuilt from MaterialLib_path on each selection.
			foreach (string image in new ImageLoad(Path.Combine(MaterialLib_path(), Material_Mat_ComboBox.SelectedItem.ToString())).Images)
			{
				ListBoxItem setImage = new ListBoxItem();
				setImage.Height = 65;
				setImage.Content = Path.GetFileNameWithoutExtension(image);
				setImage.Tag = image;
				setImage.Background = new ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri(image)));
				ListBox_Material_Mat.Items.Add(setImage);
			}
		}
		/// <summary>
		/// Assigns the first material of the .mat library beside the picture to the selection.
		/// </summary>
		private void ListBox_Material_Mat_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			ListBoxItem item = ListBox_Material_Mat.SelectedItem as ListBoxItem;
			if (item == null)
			{
				return;
			}
			// The .mat path is the picture path with its extension swapped, so "…\Wood\Oak.jpg"
			// loads "…\Wood\Oak.mat". It is escaped because it is embedded in a MAXScript string
			// literal. An empty or unloadable library changes nothing.
			string matFile = EscapeMaxscriptString(Path.ChangeExtension((string)item.Tag, ".mat"));
			MaxscriptSDK.ExecuteMaxscriptCommand(@"try(
	R_Mat_lib = loadTempMaterialLibrary """ + matFile + @"""
	if R_Mat_lib != undefined and R_Mat_lib.count > 0 do (for obj in selection do obj.material = R_Mat_lib[1])
)catch()");
		}
		#endregion

		#region rayHide
		private void Select_Notsee_obj_Click(object sender, RoutedEventArgs e)
		{
			// The script box-picks every node inside the active viewport's full window rectangle,
			// selects them and inverts the selection. It then keeps only geometry or shapes that
			// are neither hidden nor frozen, which leaves the visible objects that lie outside the
			// current view.
			string maxscriptCmd = @"try(
	fn fl_notHiddenOrFrozen obj = not (obj.isHidden or obj.isFrozen)
	objs = for o in geometry collect o 
	objShapes = for s in shapes collect s
	join objs objShapes
	a = boxPickNode (box2 [0,0] [gw.getWinSizeX(),gw.getWinSizeY()])
	select a
	max select invert
	currentSel = getCurrentSelection()
	selObj = for k in currentSel where finditem objs k != 0 and fl_notHiddenOrFrozen k collect k
	select selObj
)catch()
";
			MaxscriptSDK.ExecuteMaxscriptCommand(maxscriptCmd);
		}
		private void Select_Noface_obj_Click(object sender, RoutedEventArgs e)
		{
			// getPolygonCount returns faces first and vertices second. Only geometry whose class
			// is one of the five listed is tested, and every such object with zero faces is
			// selected. Other classes are never selected.
			string maxscriptCmd = @"fn zeroFaceObj = (
	local NoneObj=#()
	local objarray_list = #(NURBSSurf,Editable_Patch,Deformable_gPoly,Editable_Poly,Editable_mesh)
	for i in geometry do 
	(
		a=getPolygonCount i 
		for h in objarray_list do (
			if classof i == h do (
				if a[1]==0 then append NoneObj i
			)
		)	
	)
	select  NoneObj
)

zeroFaceObj()";
			MaxscriptSDK.ExecuteMaxscriptCommand(maxscriptCmd);
		}
        #endregion

        #region 素材管理

        private void Mearg_Onename_mtl_Click(object sender, RoutedEventArgs e)
        {
			// fl_sameItemNum sorts the names and returns the count of repeated entries and the
			// distinct repeated names; #("A","B","A","A") gives #(2, #("A")). For each repeated
			// name, sceneMaterials[name] picks one material of that name and assigns it to every
			// object whose material carries the name. It removes those objects from sceneObjs so
			// later names skip them. Undo is off and the redraw waits until the end, so the merge
			// cannot be undone step by step.
			string maxscriptCmd = @"(
fn fl_sameItemNum arr =
(	
local c,i=1,j,k
local newArr=#(),newSameArr=#()
sort arr					--sort the array
while i<=arr.count do
(	
k=0
j=i+1
while j<=arr.count do
(	
if arr[j]==arr[i] do 
(	
if (findItem newSameArr arr[i])==0	do 
(	
append newSameArr arr[i]
--collect the same value
)
append newArr j		--collect the same item
k=k+1	
)
j=j+1
) 
i=i+k+1
)
--return the same item numbers and the same value
#(newArr.count,newSameArr)	
)
(	
allMtls=for i in sceneMaterials collect i.name	
theSameMtls=(fl_sameItemNum allMtls)[2]
m=theSameMtls.count
if m==0 then messagebox ""没有找到同名材质"" title:"""" beep:off
else		--merge
(	with redraw off
undo off
(
sceneObjs=objects as array
for i=1 to m do
(	sameMtlObjs=#()
temp_mtl=sceneMaterials[theSameMtls[i]]
--collect the same name mat
for j in sceneObjs do
( 	if (classof j.material)!=UndefinedClass then
if j.material.name==temp_mtl.name then
append sameMtlObjs j
)
--merge
for l in sameMtlObjs do
(	l.material = temp_mtl
obj_number = findItem sceneObjs l
deleteItem sceneObjs obj_number
)
)
)--end undo off
max views redraw
)	--end else
)--end 
)";
			MaxscriptSDK.ExecuteMaxscriptCommand(maxscriptCmd);
		}
        #endregion

        #region 批量渲染

        /// <summary>
        /// Returns null when the dialog is cancelled, otherwise every picked path. FilterIndex 2
        /// opens on the all-files filter.
        /// </summary>
        private string[] GetFiles()
		{
			string[] files = null;
			Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
			ofd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			ofd.Multiselect = true;
			ofd.Filter = "txt files (*.jpg)|*.jpg|All files (*.*)|*.*";
			ofd.FilterIndex = 2;
			ofd.RestoreDirectory = true;
			if (ofd.ShowDialog() == true)
			{
				files = ofd.FileNames;
			}
			return files;
		}
		private bool InitialDialog(Microsoft.Win32.FileDialog fileDialog, string title, string Filetype)
		{
			// InitialDirectory is shared by every dialog opened here, so each one starts where the
			// last successful pick was made.
			fileDialog.InitialDirectory = InitialDirectory;
			fileDialog.Filter = Filetype;
			fileDialog.FilterIndex = 1;
			fileDialog.RestoreDirectory = true;
			fileDialog.Title = title;
			if (fileDialog.ShowDialog() == true)
			{
				// The loop scans backwards for the last backslash and keeps the path up to and
				// including it. For "D:\scenes\a.max" (length 15), i = 6 hits index 9, and
				// Substring(0, 10) gives "D:\scenes\".
				for (int i = 1; i <= fileDialog.FileName.Length; i++)
				{
					if (fileDialog.FileName.Substring(fileDialog.FileName.Length - i, 1).Equals(@"\"))
					{
						InitialDirectory = fileDialog.FileName.Substring(0, fileDialog.FileName.Length - i + 1);
						break;
					}
				}
				return true;
			}
			else
			{
				return false;
			}
		}
		private void Add_Max_Button_Click(object sender, RoutedEventArgs e)
		{
			var openFileDialog = new Microsoft.Win32.OpenFileDialog();
			if (InitialDialog(openFileDialog, "Open", "Max files (*.max)|*.max"))
			{
				// The file is opened and closed at once. An unreadable file throws here before it
				// is added to the list.
				using (openFileDialog.OpenFile())
				{
					string fileName = openFileDialog.FileName;
					Add_Max_Text.Text = Path.GetDirectoryName(fileName);
					// The list receives the bare path string. The batch render script reads each
					// entry's Content and falls back to the item itself when there is none.
					Render_MaxFile_list.Items.Add(fileName);
				}
			}
		}
		/// <summary>
		/// 重写TextBox的KeyDown方法
		/// 只允许输入数字
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void TextBoxForText_KeyDown(System.Object sender, System.Windows.Input.KeyEventArgs e)
		{
			// Digits from both the top row and the numeric keypad pass through. Every other key is
			// marked handled and never reaches the TextBox.
			if (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)
			{
				e.Handled = false;
			}
			else if (e.Key >= Key.D0 && e.Key <= Key.D9)
			{
				e.Handled = false;
			}
			else
			{
				e.Handled = true;
			}
		}

		private void TextBoxForText_TextChanged(object sender, TextChangedEventArgs e)
		{
			TextBox tb = sender as TextBox;
			try
			{
				string text = tb.Text;
				// An empty box becomes "1" at once; the return skips parsing.
				if ("" == text || text == null)
				{
					tb.Text = "1";
					return;
				}

				// Parsing and writing back normalises the text, so "007" becomes "7". A value over
				// int.MaxValue throws and the catch resets the box to "1".
				int value = int.Parse(tb.Text);

				tb.Text = value.ToString();

				// Any value outside 1 to 64 becomes 64, including 0, and the caret moves to the
				// end of the new text.
				if (value <= 64 && value >= 1)
				{

				}
				else
				{
					tb.Text = "64";
					tb.SelectionStart = tb.Text.Length;
				}
			}
			catch (Exception)
			{
				tb.Text = "1";
			}
		}
		#endregion


		private void Mtl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			try
			{
				// Reading SelectedItem makes an empty selection throw before any script is sent,
				// and the catch ignores it. MAXScript arrays start at 1, so list index 0 maps to
				// Ray_Scene_Mtl_list[1].
				string message = ListBox_Material_Copy.SelectedItem.ToString();
				MaxscriptSDK.ExecuteMaxscriptCommand(@"$.material =  Ray_Scene_Mtl_list[" + (ListBox_Material_Copy.SelectedIndex + 1).ToString() + "]");
			}
			catch (Exception)
			{

			}
		}
		private void RayLocal_BatchRendering_Click(object sender, RoutedEventArgs e)
		{
			// The script reaches the batch list and checkboxes by fixed child indices under
			// RayDLL_RUN. For each path that exists it loads the scene quietly and sends output
			// into the scene's folder, keeping the current output file name or else using the
			// scene name with .tga, then renders. "D:\s\room.max" with no output name renders
			// "D:\s\room.tga". When the first checkbox is ticked and the production renderer is
			// vray, it deletes the lights, overrides all materials with a VRayDirt-textured
			// material, and renders "room_AO.tga" as well.
			string script = @"try(
	Ray_rendermax_count = RayDLL_RUN.Content.Children.item[1].Children.item[9].Content.Children.item[3].Items.count
	Ray_Max_Ao_check = RayDLL_RUN.Content.Children.item[1].Children.item[9].Content.Children.item[1].IsChecked
	Ray_Max_Color_check = RayDLL_RUN.Content.Children.item[1].Children.item[9].Content.Children.item[1].IsChecked
	Ray_Max_shotdown_check = RayDLL_RUN.Content.Children.item[1].Children.item[9].Content.Children.item[4].IsChecked
	
	for i = 0 to Ray_rendermax_count-1 do
	(
		try(
			R_Max_file_path =  (RayDLL_RUN.Content.Children.item[1].Children.item[9].Content.Children.item[3].Items.Item[i].Content)
		)
		catch(
			R_Max_file_path =  (RayDLL_RUN.Content.Children.item[1].Children.item[9].Content.Children.item[3].Items.Item[i])
			)
		
		if Doesfileexist R_Max_file_path then
		(
			print R_Max_file_path
			loadmaxfile R_Max_file_path missingExtFilesList:&val missingExtFilesAction:#logmsg quiet:true
			rendSaveFile = true
			if (filenamefrompath rendoutputfilename) != """" and (filenamefrompath rendoutputfilename) != undefined  then
			(
				rendoutputfilename = maxfilepath + (filenamefrompath rendoutputfilename)
			)
			else
			(
				rendoutputfilename = maxfilepath + (getfilenamefile maxfilename)+"".tga""
			)
			
			max quick render
			
			if Ray_Max_Ao_check then
			(
				if (classof renderers.production) == vray then
				(
					delete lights 
					autosave.Enable = false
					R_ao_set = VRayMtl() 
					R_ao_set.texmap_diffuse = VRayDirt radius:600 subdivs:32 double_sided:on

					renderers.production.options_overrideMtl_on = true
					renderers.production.options_overrideMtl_mtl = R_ao_set

					renderers.production.filter_on = false 
					renderers.production.environment_gi_on = true 

					renderers.production.gi_primary_type = 0

					renderers.production.gi_secondary_type = 0
					
					R_Dirtinfo = maxOps.GetCurRenderElementMgr() 
					
					R_Dirtinfo.SetElementsActive false
					
					renderers.production.output_on = false 
					
					rendoutputfilename = maxfilepath + (getfilenamefile maxfilename)+""_AO.tga""
					max quick render
				)
			)

		)
	)
	
	if Ray_Max_shotdown_check then
	(
		hiddendoscommand (""shutdown -s -t 1 "")
	)
	
)catch()
";
			// After every file, the script runs Windows "shutdown -s -t 1" when the item[4]
			// checkbox is checked, turning the machine off one second later.
			MaxscriptSDK.ExecuteMaxscriptCommand(script);
		}
		
		#region 显示

		private void Display_ALLBOX_True_Click(object sender, RoutedEventArgs e)
		{
            // The try around each object lets objects without a boxmode property be skipped
            // without stopping the loop.
            string maxscriptCmd = @"for i in geometry do
(
	try(i.boxmode=true)catch()
)
";
			MaxscriptSDK.ExecuteMaxscriptCommand(maxscriptCmd);
		}

		private void Display_ALLBOX_False_Click(object sender, RoutedEventArgs e)
		{
			string maxscriptCmd = @"for i in geometry do
(
	try(i.boxmode=false)catch()
)";
			MaxscriptSDK.ExecuteMaxscriptCommand(maxscriptCmd);
		}

		private void RenderMax_DoubleClick(object sender, MouseButtonEventArgs e)
		{
			try
			{
				// With nothing selected SelectedIndex is -1, RemoveAt throws, and the catch leaves
				// the list unchanged.
				Render_MaxFile_list.Items.RemoveAt(Render_MaxFile_list.SelectedIndex);
			}
			catch (Exception)
			{

			}
		}
        #endregion

        #region 灯光
        private void Vray_LightSubdiv_Button_Click(object sender, RoutedEventArgs e)
		{
			// The slider value is passed as a quoted string and converted with "as integer" in the
			// script, so 8.0 becomes "8" and then 8. With a selection, only selected VRayLight
			// objects change; with none, every VRayLight in the scene changes.
			string maxscriptCmd = @"

fn Ray_subdivs_light  subdivs_text= (
	
	subdivs_text = (subdivs_text as integer)
	
	if selection.count != 0 then
	(
		for all_obj in selection do
		(
			if (superclassof all_obj) ==  light then
			(
				if (classof all_obj) ==  VRayLight then
				(
					for lig in all_obj do
					(
						try(lig.subdivs = subdivs_text)catch()
					)
				)
			)
		)
	)
	else
	(
		for lig in lights do
		(
			if (classof lig) ==  VRayLight then
			(
				try(lig.subdivs = subdivs_text)catch()
			)
		)
	)
)

" + " Ray_subdivs_light \"" + Vray_LightSubdiv_Value.Value.ToString() + "\""; 
			MaxscriptSDK.ExecuteMaxscriptCommand(maxscriptCmd);
		}
        #endregion

        #region 扩展管理器
        private void Ray_Model_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// The Model tab shows only the copy-paste, rename and one-key expanders and hides the
			// other nine.
			Copy_paste_Expander.Visibility = Visibility.Visible;
			Group_Management_Expander.Visibility = Visibility.Hidden;
			Rename_Expander.Visibility = Visibility.Visible;
			Material_Management_Expander.Visibility = Visibility.Hidden;
			Material_Finishing_Expander.Visibility = Visibility.Hidden;
			Material_switch_Expander.Visibility = Visibility.Hidden;
			Scene_Optimize_Expander.Visibility = Visibility.Hidden;
			Lights_switch_Expander.Visibility = Visibility.Hidden;
			Render_Pre_Expander.Visibility = Visibility.Hidden;
			BatchRendering_Expander.Visibility = Visibility.Hidden;
			scene_sort_Expander.Visibility = Visibility.Hidden;
			One_KeyCondole_Expander.Visibility = Visibility.Visible;
			Post_info_to_server("Model");
		}

		private void Ray_Material_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// The other three tabs only report their name and leave expander visibility as it is.
			Post_info_to_server("Material");
		}

		private void Ray_Light_MouseDown(object sender, MouseButtonEventArgs e)
		{
			Post_info_to_server("Light");
		}

		private void Ray_Rendering_MouseDown(object sender, MouseButtonEventArgs e)
		{
			Post_info_to_server("Rendering");
		}
		#endregion
		/// <summary>
		/// CloseAll_Expander_MouseLeftButtonUp
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CloseAll_Expander_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
		}

        #region 个业扩展窗口
        private void Ray_Custom_Click(object sender, RoutedEventArgs e)
        {
            Post_info_to_server("Custom");

            // The verbatim string keeps doubled backslashes; Windows path parsing treats them as
            // single separators.
            string configpath = @"C:\\Renderbus\\UserConfig.ini";
            if (File.Exists(configpath))
            {
                Read(configpath);
            }
        }
        /// <summary>
        /// 将路径获取，并将信息添加到个人窗口
        /// </summary>
        /// <param name="path"></param>
        public void Read(string path)
        {
            try
            {
                // The panel is cleared first, so each call rebuilds every button from the file.
                CustomScript_StackPanel.Children.Clear();
                StreamReader sr = new StreamReader(path, Encoding.Default);

                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    Console.WriteLine(line);
                    // Only the text before the first '=' is used, as a key to look up in
                    // [UserScript]. A header line such as "[UserScript]" finds no key, returns "",
                    // and is skipped because File.Exists("") is false.
                    string[] lineParts = line.Split('=');
                    StringBuilder scriptPath = new StringBuilder(1024);
                    // The ini is read through its own key lookup rather than the value on the
                    // line. Any exception ends the loop and keeps the buttons made so far.
                    GetPrivateProfileString("UserScript", lineParts[0], "", scriptPath, scriptPath.Capacity, @"C:\\Renderbus\\UserConfig.ini");
                    if (File.Exists(scriptPath.ToString()))
                    {
                        CreateButton(1, scriptPath.ToString());
                    }
                }
                sr.Close();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Adds the picked MAXScript file to the [UserScript] section that Read takes, keyed by
        /// its file name, and rebuilds the buttons.
        /// </summary>
        private void R_Add_CustomScript_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog();
            if (InitialDialog(openFileDialog, "Open", "MAXScript files (*.ms;*.mse;*.mcr)|*.ms;*.mse;*.mcr"))
            {
                Directory.CreateDirectory(Renderbus_path());
                // The key is the script's file name, so a second script with the same file name
                // from another folder replaces the stored path of the first.
                WritePrivateProfileString("UserScript", Path.GetFileName(openFileDialog.FileName), openFileDialog.FileName, @"C:\\Renderbus\\UserConfig.ini");
                Read(@"C:\\Renderbus\\UserConfig.ini");
            }
        }
        /// <summary>
        /// A button captioned with the script's file name, whose click runs the script.
        /// </summary>
        public void CreateButton(int index, string path)
        {
            Button button = new Button();
            button.Content = Path.GetFileName(path);
            // The lambda captures path, so each button runs its own file with MAXScript filein.
            button.Click += (sender, e) => MaxscriptSDK.ExecuteMaxscriptCommand("filein \"" + EscapeMaxscriptString(path) + "\"");
            CustomScript_StackPanel.Children.Add(button);
        }
        #endregion


		// Objects already given a converted material are dropped by fl_minusArr, so each
		// object is converted once. Multimaterials are converted recursively, sub-material by
		// sub-material. The handlers call standard_to_vraymtl or vraymtl_to_standard, with the
		// radio button's state as text for its mode argument.
		private const string Material_Convert_Script = @"
fn fl_minusArr arrAll arrExclude  =
(	local a=arrAll.count
 	local b=arrExclude.count
	for i=1 to b do
	(	
		for j=arrAll.count to 1 by -1 do
		(		
			if arrAll[j]==arrExclude[i] do deleteItem arrAll j
		)
	) 
	arrAll
)

--Convert materials:
--Convert standard to vraymtl
fn fl_StandardToVRayMtl origMtl = 
(
	local r=VRayMtl()
	r.name=origMtl.name
	
	if origMtl.bumpMap != undefined then
	(
		r.texmap_bump=origMtl.bumpMap
		r.texmap_bump_on=origMtl.bumpMapEnable
		r.texmap_bump_multiplier=origMtl.bumpMapAmount
	)
 
 	if origMtl.displacementMap != undefined then
	(	r.texmap_displacement=origMtl.displacementMap
		r.texmap_displacement_on=origMtl.displacementMapEnable
		r.texmap_displacement_multiplier=origMtl.displacementMapAmount
	)
	
	r.diffuse=origMtl.diffuse
	if origMtl.diffuseMap != undefined then
	(
		r.texmap_diffuse=origMtl.diffuseMap
		r.texmap_diffuse_on=origMtl.diffuseMapEnable
		r.texmap_diffuse_multiplier=origMtl.diffuseMapAmount
	)
	
	if origMtl.opacityMap != undefined then
	(
		r.texmap_opacity=origMtl.opacityMap
		r.texmap_opacity_on=origMtl.opacityMapEnable
		r.texmap_opacity_multiplier=origMtl.opacityMapAmount
	)
	
	r
)
--Convert vraymtl to standard
fn fl_VRayMtlToStandard origMtl =
(
	local s=Standard ()
	s.name=origMtl.name
	
	if origMtl.texmap_bump != undefined then
	(
		s.bumpMap = origMtl.texmap_bump
		s.bumpMapEnable = origMtl.texmap_bump_on
		s.bumpMapAmount=origMtl.texmap_bump_multiplier
	)
	
	if origMtl.texmap_displacement != undefined then
	(
		s.displacementMap=origMtl.texmap_displacement
		s.displacementMapEnable=origMtl.texmap_displacement_on
		s.displacementMapAmount=origMtl.texmap_displacement_multiplier
	)

	s.diffuse=origMtl.diffuse
	if origMtl.texmap_diffuse != undefined then
	(
		s.diffuseMap=origMtl.texmap_diffuse
		s.diffuseMapEnable=origMtl.texmap_diffuse_on
		s.diffuseMapAmount=origMtl.texmap_diffuse_multiplier
	)
	
	if origMtl.texmap_opacity != undefined then
	(
		s.opacityMap=origMtl.texmap_opacity
		s.opacityMapEnable=origMtl.texmap_opacity_on
		s.opacityMapAmount=origMtl.texmap_opacity_multiplier
	)
	s
)

--Create VRayMtl
fn fl_CreateVRaymtl origMtl =
(	if classof origMtl == Standardmaterial then origMtl = fl_StandardToVRayMtl origMtl
	if classof origMtl == Multimaterial then
	(	num = getNumSubMtls origMtl
		for i=1 to num do (
			setSubMtl origMtl i (fl_CreateVRaymtl (getSubMtl origMtl i))
		)
	)
	origMtl
)
--Create Standard
fn fl_CreateStandard origMtl =
(	if classof origMtl == VRayMtl then origMtl = fl_VRayMtlToStandard origMtl
	if classof origMtl == Multimaterial then
	(	num = getNumSubMtls origMtl
		for i=1 to num do (
			setSubMtl origMtl i (fl_CreateStandard (getSubMtl origMtl i))
		)
	)
	origMtl
)
--Convert materials from objects
fn fl_AllVrayMtlsToStandard convertobjs mtlLibrary =
(	local tempMtl,tempObjs=#()
	for i in mtlLibrary do
	(	tempMtl = fl_CreateStandard i
		for o in convertobjs do
		(	if o.material==i then
			( 	o.material = tempMtl
 				append tempObjs o
			)
		)
		convertobjs = fl_minusArr convertobjs tempObjs 
		tempObjs=#()
	)
)

fn fl_AllStandardToVraymtl convertobjs mtlLibrary =
(	local tempMtl ,tempObjs=#()
	for i in mtlLibrary do
	(	tempMtl = fl_CreateVRaymtl i
		for o in convertobjs do
		(	if o.material==i then
			( 	o.material = tempMtl
				append tempObjs o
			)
		)
		convertobjs = fl_minusArr convertobjs tempObjs 
		tempObjs=#()
	)
)


fn standard_to_vraymtl values =
(	
	try(
		if values == ""true"" then
		(	
			sceneObjs=for i in objects where i.material!=undefiend collect i
			mtlslib = for m in scenematerials where classof m == Standardmaterial or classof m == Multimaterial collect m
			if mtlslib.count != 0 then
			(
				fl_AllStandardToVraymtl sceneObjs mtlslib
			)

		)
		else	
		(	
			sceneObjs=for i in objects where i.material!=undefiend collect i
			mtlslib = #();mtlNum = #()
			for i in meditmaterials do
			(	Idx = findItem scenematerials i
				if Idx != 0 then 
				(	append mtlslib scenematerials[Idx]
					append mtlNum Idx
				)
			) 
			if mtlslib.count != 0 then
			(	fl_AllStandardToVraymtl sceneObjs mtlslib
			)
			else
			(	for  m in 1 to 24 do
				(	meditmaterials[m] = fl_CreateVRaymtl meditmaterials[m]
				)
			)
		)
	)catch()

)
	
fn  vraymtl_to_standard values =
(	
	try(

		if values == ""true"" then
		(
			sceneObjs=for i in objects where i.material!=undefiend collect i
			mtlslib = for m in scenematerials where classof m == VRayMtl or classof m == Multimaterial collect m
			if mtlslib.count != 0 then
			(
				fl_AllVrayMtlsToStandard sceneObjs mtlslib
			)

		)
		else
		(	
			sceneObjs=for i in objects where i.material!=undefiend collect i
			mtlslib = #();mtlNum = #()
			for i in meditmaterials do
			(	Idx = findItem scenematerials i
				if Idx != 0 then 
				(	append mtlslib scenematerials[Idx]
					append mtlNum Idx
				)
			)  
			if mtlslib.count != 0 then
			(	
				fl_AllVrayMtlsToStandard sceneObjs mtlslib
			)
			else
			(	
				for  m in 1 to 24 do
				(	
					meditmaterials[m] = fl_CreateStandard meditmaterials[m]
				)
			)
		)
		
	)catch()

)

";
        private void VrayMtl_To_Standard_Click(object sender, RoutedEventArgs e)
		{
			// IsChecked is a nullable bool: checked gives "true", which converts all scene
			// Standard or Multimaterials. Unchecked gives "false", which converts only scene
			// materials also held in Material Editor slots; when none are held, it converts the 24
			// slots themselves. The converters carry over only the name, the diffuse colour and
			// the bump, displacement, diffuse and opacity maps, so other properties take their
			// defaults.
			string maxscriptCmd = Material_Convert_Script + " vraymtl_to_standard \"" + Material_switch_RadioButton.IsChecked.ToString().ToLower()+"\"";
			MaxscriptSDK.ExecuteMaxscriptCommand(maxscriptCmd);
		}

		private void Standard_To_VrayMtl_Click(object sender, RoutedEventArgs e)
		{
			// Same assembly as the handler above, but it calls standard_to_vraymtl, so Standard
			// materials become VRayMtl.
			MaxscriptSDK.ExecuteMaxscriptCommand(Material_Convert_Script + " standard_to_vraymtl \"" + Material_switch_RadioButton.IsChecked.ToString().ToLower() + "\"");
		}

		//Resets the 24 Material Editor slots.
		private void CleanMtl_To_VrayMtl_Click(object sender, RoutedEventArgs e)
		{
			MaxscriptSDK.ExecuteMaxscriptCommand("for i = 1 to 24 do meditMaterials[i] = VRayMtl()");
		}

		private void CleanMtl_To_Standard_Click(object sender, RoutedEventArgs e)
		{
			// Each of the 24 slots gets a new default Standard material, replacing what was there,
			// including materials used in the scene.
			MaxscriptSDK.ExecuteMaxscriptCommand("for i = 1 to 24 do meditMaterials[i] = Standard()");
		}
    }
}
