/*
 * Subscribes the window's handlers to its own lifetime and mouse events and to the clicks,
 * double-clicks, expansions, drop-down openings and selection changes of its named controls.
 * HookUpLayoutEvents only subscribes; the handlers do their work later, when WPF raises each
 * event. It must run after the named controls exist, because each line reads a control field. It
 * should run only once per window, because += adds a new subscription on each call, and a second
 * call would make every handler run twice.
 */
using Autodesk.Max;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using ManagedServices;

namespace Garnonex
{
    /// <summary>
    /// GarnonexWindow.xaml 的交互逻辑
    /// </summary>
    public partial class GarnonexWindow : Window
    {
        /// <summary>
        /// Each event here gets exactly one handler, so the order of the lines after the
        /// Garnonex_Window assignment does not change which handler runs.
        /// </summary>
        private void HookUpLayoutEvents()
        {
            // Garnonex_Window must point at this instance before the window-level events are
            // attached through it. Otherwise they would be added to whatever instance the field
            // held before.
            Garnonex_Window = this;
            // Loaded and Closed are raised by WPF. Subscribing before the window is shown is what
            // lets Window_Loaded see the first Loaded event.
            Garnonex_Window.Loaded += Window_Loaded;
            Garnonex_Window.Closed += Window_Closed;
            Garnonex_Window.MouseLeave += Garnonex_Window_MouseLeave;
            Garnonex_Window.MouseEnter += Garnonex_Window_MouseEnter;

            // Top_Mouse_Grid uses MouseDown rather than Click because a Grid has no Click event.
            // Close_Garnonex_Tool and Dock_Img use mouse events for the same reason.
            Top_Mouse_Grid.MouseDown += Ray_ToolBar_MouseDown;
            // Close_Garnonex_pos is a button, so it uses Click, unlike the mouse-driven controls
            // beside it.
            Close_Garnonex_pos.Click += Close_Garnonex_pos_Click;
            Close_Garnonex_Tool.MouseDown += Ray_Exit_Click;
            // MouseLeftButtonUp fires when the left button is released over Dock_Img, not when it
            // is pressed.
            Dock_Img.MouseLeftButtonUp += Dock_Img_MouseLeftButtonUp;

            Paste_Cad_Button.Click += PasteCad_Click;
            Enabled_CADLINE.Click += CheckBox_CADLINE;
            Display_CADLINE.Click += Display_CADLINE_Checked;

            One_wall_Button.Click += One_wall_Button_Click;
            One_door_Button.Click += One_door_Button_Click;

            // Expanded is raised each time the expander opens, so the handler may run many times
            // in one session.
            One_KeyCondole_Expander.Expanded += One_KeyCondole_Expanded;
            Get_Top_Asset_File.Click += Get_Top_Asset_File_Click;
            Create_Top.Click += Create_Top_Click;

            Open_ALLGROUP.Click += Open_ALLGROUP_Click;
            Close_ALLGROUP.Click += Close_ALLGROUP_Click;
            Display_ALLBOX_True.Click += Display_ALLBOX_True_Click;
            Display_ALLBOX_False.Click += Display_ALLBOX_False_Click;

            Rename_Model.Click += Rename_Model_Click;
            Rename_Mtl.Click += Rename_Mtl_Click;
            Select_Notsee_obj.Click += Select_Notsee_obj_Click;
            Select_Noface_obj.Click += Select_Noface_obj_Click;

            One_floor_Button.Click += One_floor_Button_Click;

            Material_Management_Expander.Expanded += Material_Manag_Expand;
            // MouseDoubleClick on a ListBox fires for a double-click anywhere inside it, not only
            // on an item.
            ListBox_Material_Copy.MouseDoubleClick += Mtl_MouseDoubleClick;
            Scene_Mtl_list.Click += Scene_Mtl_list_Click;
            Modify_Mtl_list.Click += Modify_Mtl_list_Click;

            Material_Finishing_Expander.Expanded += Material_Finishing_Expander_Expanded;
            ListBox_Material_Mat.MouseDoubleClick += ListBox_Material_Mat_MouseDoubleClick;
            Get_Material_Mat.Click += Get_Material_Mat_Click;
            // SelectionChanged also fires when the selection is changed from code, not only by the
            // user.
            Material_Mat_ComboBox.SelectionChanged += Material_Mat_ComboBox_SelectionChanged;

            VrayMtl_To_Standard.Click += VrayMtl_To_Standard_Click;
            Standard_To_VrayMtl.Click += Standard_To_VrayMtl_Click;
            CleanMtl_To_VrayMtl.Click += CleanMtl_To_VrayMtl_Click;
            CleanMtl_To_Standard.Click += CleanMtl_To_Standard_Click;
            Vray_MtlSubdiv_Button.Click += Vray_MtlSubdiv_Button_Click;
            Corona_MtlSubdiv_Button.Click += Corona_MtlSubdiv_Button_Click;
            Mearg_Onename_mtl.Click += Mearg_Onename_mtl_Click;

            ON_lights.Click += ON_lights_Click;
            OFF_lights.Click += OFF_lights_Click;
            Vray_LightSubdiv_Button.Click += Vray_LightSubdiv_Button_Click;

            // DropDownOpened fires every time the list opens, before the user can pick an item.
            Render_Pre.DropDownOpened += Render_Pre_ComboBox;
            Load_Render_Pre.Click += Load_Render_Pre_Click;
            Save_Render_Pre.Click += Save_Render_Pre_Click;
            Dlete_Render_Pre.Click += Delete_Render_Pre_Click;

            Clean_Select_All.Click += Clean_Select_All_Click;
            One_Scene_Cleanup.Click += One_Scene_Cleanup_Click;

            One_Scene_Optimize.Click += One_Scene_Optimize_Click;

            RayLocal_BatchRendering.Click += RayLocal_BatchRendering_Click;
            // This double-click on the max-file list is separate from Add_Max_Button, which uses
            // its own Click handler.
            Render_MaxFile_list.MouseDoubleClick += RenderMax_DoubleClick;
            Add_Max_Button.Click += Add_Max_Button_Click;

            R_Add_CustomScript.Click += R_Add_CustomScript_Click;
            Ray_Custom.Click += Ray_Custom_Click;
        }
    }
}
