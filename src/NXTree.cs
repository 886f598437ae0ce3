/*
 * Shows devices in two tree views. The unsorted view hangs each object under the node whose ID
 * matches its parent ID. The sorted view is a copy re-rooted at the last mainboard device. Both
 * views keep the PC node at index 0 and an orphans node at index 1; objects whose parent is not
 * present yet are parked under a "brak:" placeholder beneath the orphans node, and a later Add of
 * that ID takes the placeholder over. Add and Del edit the unsorted tree, update DevicesNumber,
 * then rebuild the sorted view. Searches move the tree's selection and report through the shared
 * parent_found field, so Add and Del set selected_by_machine to keep ObjectSelected quiet.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace RalraLor
{
    /// <summary>
    /// Immutable event data for ObjectSelected: the node's object (its Tag, which may be null), its
    /// display text and its ID string, as _AfterSelect builds them from get_node_text and
    /// get_node_id.
    /// </summary>
    public class ObjSelectedArgs : EventArgs
    {
        object obj_;
        string obj_name;
        string obj_id;

        public ObjSelectedArgs(object object_to_send, string object_name, string object_id)
            : base()
        {
            obj_ = object_to_send;
            obj_name = object_name;
            obj_id = object_id;
        }

        public string name
        {
            get
            {
                return obj_name;
            }
        }

        public string id
        {
            get
            {
                return obj_id;
            }
        }

        public object obj
        {
            get
            {
                return obj_;
            }
        }
    }


    public partial class NXTree : UserControl
    {
        const string orphans_name = "Rodzic nieznany";  // gdy w trakcie wczytywania, zajdzie potrzeba 
        const string orphans_id = "LOST";               // przypisania nieznanego rodzica, to go pod tym ID będzie szukał
        /// <summary>
        /// root and orphans are also indexes into the Nodes of both views: the PC node sits at 0
        /// and the orphans node at 1, and every lookup such as Nodes[orphans] depends on that
        /// order.
        /// </summary>
        const int root = 0;                             // Identyfikator przypisania 
        const int orphans = 1;                          // Identyfikator przypisania 

        #region prywatne_pola

        // prawy przycisk - wyskakujący @ .Net, tu:tak - by podpinać.
        private ContextMenuStrip rmb_menu;

        /// <summary>
        /// Backing value for DevicesNumber; change it only through the property so the label stays
        /// in step.
        /// </summary>
        int its_devices_number = 0;
        /// <summary>
        /// The PC Device built in the constructor; it is the Tag of each root node, and its hex ID
        /// is the parent ID that hangs devices directly under root.
        /// </summary>
        object PC;
        /// <summary>
        /// Node of tree last chosen by ChangeRoot as the sorted view's root; DelAll clears its
        /// children.
        /// </summary>
        TreeNode subtree_root_in_tree;

        /// <summary>
        /// Last mainboard-type node added by add_child_to_parent; Add and Del re-root sub_tree at
        /// it while RouteIsCorrect still finds it under tree's root node.
        /// </summary>
        TreeNode central_root_in_tree;

        /// <summary>
        /// Result flag of the recursive select_tree_node_by_* searches; a match sets it true, so
        /// each enclosing level stops its loop.
        /// </summary>
        bool parent_found;
        /// <summary>
        /// While true, programmatic selection changes do not raise ObjectSelected; Add and Del set
        /// it around their searches.
        /// </summary>
        bool selected_by_machine;
        
        #endregion

        [System.ComponentModel.DefaultValue(null)]
        [System.ComponentModel.Browsable(true), System.ComponentModel.Description("Menu wyświetlające się po naciśnięcu RMB na obiekcie"), System.ComponentModel.Category("Własne")]
        public ContextMenuStrip RMB_Menu
        {
            get { return rmb_menu; }
            set { rmb_menu = value; }
        }

        public int DevicesNumber
        {
            get { return its_devices_number; }
            // Negative values are clamped to 0, so DevicesNumber -= 1 at 0 stays 0; the label is
            // refreshed on every set.
            private set
            {
                if (value < 0) { its_devices_number = 0; }
                else { its_devices_number = value; }
               lDevicesNumber.Text = its_devices_number.ToString();
            }
        }

        /// <summary>
        /// Builds the PC device that anchors both trees, gives each view an image list with magenta
        /// as the transparent color, then creates the fixed nodes.
        /// </summary>
        public unsafe NXTree()
        {
            InitializeComponent();

            // Definitacja obiektu PC - na którym wszystko wipa
            Defs.cmd_info_t info = new Defs.cmd_info_t()
            {
                memory = new Defs.memconf_t()
                {
                    code = new Defs.memmap_t(),
                    data = new Defs.memmap_t(),
                    ram = new Defs.memmap_t()
                },
                bl_version = 0x01,
                id = Command.ID_PC,
                max_data_len = 0
            };
            //info
            info.type = (byte)DeviceXML.GetTypeByName("RALRALOR");
            // Writes the version bytes "V 1.07" one character at a time; the "V " prefix makes
            // get_node_text compare it against the firmware list instead of appending " !".
            info.version[0] = (byte)'V';
            info.version[1] = (byte)' ';
            info.version[2] = (byte)'1';
            info.version[3] = (byte)'.';
            info.version[4] = (byte)'0';
            info.version[5] = (byte)'7';

            // PC is typed object, but it only ever holds this Device, so the code below casts it
            // back to Device.
            PC = new Device(0, info);

            // obrazki
            tree.ImageList = DeviceXML.GetImageList();
            tree.ImageList.TransparentColor = System.Drawing.Color.FromArgb(255, 0, 255);

            sub_tree.ImageList = DeviceXML.GetImageList();
            sub_tree.ImageList.TransparentColor = System.Drawing.Color.FromArgb(255, 0, 255);

            // Creates the PC node at index 0 and the orphans node at index 1 in both views.
            populate_main_nodes();
        }
 

        #region obsluga_zdarzen

        /// <summary>
        /// Handler list behind ObjectSelected; it changes only through the event's
        /// compare-and-exchange accessors.
        /// </summary>
        ObjSelectedEventHandler objectSelected;
        
        public event ObjSelectedEventHandler ObjectSelected
        {
            add
            {
                ObjSelectedEventHandler handler = objectSelected;
                ObjSelectedEventHandler currentHandler;
                // Lock-free update. If another thread changed objectSelected between the read and
                // CompareExchange, the exchange fails and returns the newer value, and the loop
                // retries on it.
                do
                {
                    currentHandler = handler;
                    ObjSelectedEventHandler newHandler = (ObjSelectedEventHandler)Delegate.Combine(currentHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange<ObjSelectedEventHandler>(ref objectSelected, newHandler, currentHandler);
                }
                while (handler != currentHandler);
            }
            remove
            {
                ObjSelectedEventHandler handler = objectSelected;
                ObjSelectedEventHandler currentHandler;
                // Same compare-and-retry loop as add; Delegate.Remove on a handler that was never
                // added returns the list unchanged.
                do
                {
                    currentHandler = handler;
                    ObjSelectedEventHandler newHandler = (ObjSelectedEventHandler)Delegate.Remove(currentHandler, value); // nieważne czy na nullu czy nie
                    handler = System.Threading.Interlocked.CompareExchange<ObjSelectedEventHandler>(ref objectSelected, newHandler, currentHandler);
                }
                while (handler != currentHandler);
            }
        }

        /// <summary>
        /// Called from _AfterSelect only when selected_by_machine is false, so handlers see user
        /// selections only.
        /// </summary>
        protected virtual void OnObjectSelected(ObjSelectedArgs e)
        {
            if (objectSelected != null)
            {
                objectSelected(this, e);
            }
        }
        #endregion

        /// <summary>
        /// Builds the fixed node for slot node_no and puts it into the view. For root this is the
        /// PC node: its ID in hex as Name, its name, its icon and Tag = PC. For orphans it is a
        /// Tag-less node whose Name is orphans_id.
        /// </summary>
        private void replace_main_node(TreeView tree_view_to_add_node_to, int node_no)
        {
            TreeNode tree_node = new TreeNode();

            switch (node_no)
            {
                case root:
                    set_node_id(tree_node, ((Device)PC).about.ID.ToString("X"));
                    set_node_text(tree_node, ((Device)PC).about.name);
                    tree_node.Tag = PC;
                    tree_node.SelectedImageIndex = ((Device)PC).about.icon_index;
                    tree_node.ImageIndex = ((Device)PC).about.icon_index;
                    break;

                case orphans:
                    set_node_id(tree_node, orphans_id);
                    set_node_text(tree_node, orphans_name);
                    tree_node.Tag = null;
                    tree_node.SelectedImageIndex = 0;
                    tree_node.ImageIndex = 0;
                    break;

                default:
                    MessageBox.Show("Błąd argumentów osieroconych.");
                    break;
            }
            replace_main_node(tree_view_to_add_node_to, node_no, tree_node);
        }
        
        /// <summary>
        /// Replaces the node at index node_no if one exists, otherwise appends. An appended node
        /// lands at node_no only when Count equals node_no, so callers fill root before orphans: on
        /// an empty view root goes to 0, then orphans to 1.
        /// </summary>
        private void replace_main_node(TreeView tree_view_to_add_node_to, int node_no, TreeNode new_node)
        {
            if (tree_view_to_add_node_to.Nodes.Count >= (node_no + 1))
            {
                tree_view_to_add_node_to.Nodes[node_no] = new_node;
            }
            else
            {
                tree_view_to_add_node_to.Nodes.Add(new_node);
            }
        }

        private void populate_main_nodes()
        {
            replace_main_node(tree, root);
            replace_main_node(tree, orphans);

            replace_main_node(sub_tree, root);
            replace_main_node(sub_tree, orphans);
        }

        #region tagi_i_nazwy

        /// <summary>
        /// A Device's ID is its about.ID in uppercase hex, e.g. 26 gives "1A"; any other object
        /// uses ToString(). Parent IDs passed to Add are matched against this string.
        /// </summary>
        private string get_node_id(object obj)
        {
            string ret;

            if (obj is Device)
            {
                ret = ((Device)obj).about.ID.ToString("X");
            }
            else
            {
                ret = obj.ToString();
            }

            return ret;
        }
        
        /// <summary>
        /// Tag-less nodes (placeholders and the orphans node) carry their ID in Name instead.
        /// </summary>
        private string get_node_id(TreeNode node)
        {
            if (node.Tag == null)
            {
                return node.Name;
            }
            return get_node_id(node.Tag);
        }

        /// <summary>
        /// Trace for the "V 1.07" form: the prefix is dropped, the text is cut at the first space,
        /// then every non-digit is removed, giving "107". A firmware version "1.0.7" reduces to the
        /// same "107" and matches.
        /// </summary>
        private string pureVersion(string v)
        {
            // sprowadza date do dnia, odrzuca nazwy, dzięki czemu można porównywać wersje.

            // "V 1.07"
            // "12:00:05 1.0.0.7 (09/05/2013)"
            // "1:10:32 (AM) 1.0.0.7"

            if (v.StartsWith("V ")) { v = v.Substring(2); }
            if (v.Contains(" ")) { v = v.Substring(0, v.IndexOf(" ")); }
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"[^\d]");

            string s = regex.Replace(v, "");

            return s;
        }

        /// <summary>
        /// A Device's label is its name plus a mark. It gets " ^" when its "V "-prefixed version,
        /// after pureVersion, matches no firmware file of its type. It gets " !" when the version
        /// lacks the "V " prefix, and nothing when a match exists.
        /// </summary>
        private string get_node_text(object obj)
        {
            string ret;

            if (obj is Device)  // sprawdza czy w firmia argumencie podano urzadzenie
            {
                Device dev = (Device)obj;
                ret = dev.about.name;

                if (dev.about.version_main.StartsWith("V "))
                {
                    bool version_found = false;
                    // An empty list leaves version_found false, so the " ^" mark is added.
                    FirmwareFile[] fs =  DeviceXML.GetFirmwareFiles(dev.about.type);
                    foreach (FirmwareFile f in fs)
                    {
                        if ( pureVersion(dev.about.version_main).Equals(pureVersion(f.version)) )
                        {
                            version_found = true;
                            break;
                        }
                    }
                    if (!version_found) { ret += " ^"; }
                }
                else
                {
                    ret += " !";
                }
            }
            else                // zrzutowanie powoduje zwrocenie toString(), czyli nazwy obiektu
            {
                ret = obj.ToString();
            }
           return ret;
        }

        /// <summary>
        /// Tag-less nodes keep the text they were created with.
        /// </summary>
        private string get_node_text(TreeNode node)
        {
            if (node.Tag == null)
            {
                return node.Text;
            }
            return get_node_text(node.Tag);
        }

        private void set_node_id(TreeNode node, string id_to_set)  // id pojedynczego wezla drzewa
        {
            node.Name = id_to_set;
        }

        private void set_node_text(TreeNode node, string text_to_set)      // nazwa pojedynczego wezla drzewa
        {
            node.Text = text_to_set;
        }
        #endregion

        #region przerabianie_drzew_robienie_wezlow

        /// <summary>
        /// Depth-first search by ID that also drives the view. Before descending into a
        /// non-matching node it selects the orphans node and expands that node, then collapses it
        /// if nothing was found inside. On a hit, parent_found stops every enclosing loop; on a
        /// miss the orphans node is left selected, which add_child_to_parent relies on. Passing
        /// orphans_id selects the orphans node itself.
        /// </summary>
        private void select_tree_node_by_ID(TreeNodeCollection nodes, string name_to_look_for, TreeView tree_to_select)
        {
            for (int ii = 0; ii < nodes.Count; ii++)
            {
                //znaleziono
                if (get_node_id(nodes[ii]) == name_to_look_for)
                {
                    tree_to_select.SelectedNode = nodes[ii];
                    tree_to_select.Select();
                    parent_found = true;
                    break;
                }
                else
                {
                    tree_to_select.SelectedNode = tree_to_select.Nodes[orphans];
                    tree_to_select.Select();
                    parent_found = false;
                    nodes[ii].Expand();
                    select_tree_node_by_ID(nodes[ii].Nodes, name_to_look_for, tree_to_select);
                    if (parent_found) { break; }
                    else
                    {
                        nodes[ii].Collapse();
                    }
                }
            }
        }

        /// <summary>
        /// Searches the whole view, starting at its top-level nodes.
        /// </summary>
        private void select_tree_node_by_ID(string name_to_look_for, TreeView tree_to_look_at)
        {
            select_tree_node_by_ID(tree_to_look_at.Nodes, name_to_look_for, tree_to_look_at);
        }

        /// <summary>
        /// Same walk as select_tree_node_by_ID, but Tag is compared by reference, so only the exact
        /// object instance matches; a null object selects the orphans node at once.
        /// </summary>
        private void select_tree_node_by_OBJ(TreeNodeCollection nodes, object obj_to_look_for, TreeView tree_to_select)
        {
            if (obj_to_look_for == null)
            {
                tree_to_select.SelectedNode = tree_to_select.Nodes[orphans];
                tree_to_select.Select();
                parent_found = false;
                return;
            }

            for (int ii = 0; ii < nodes.Count; ii++)
            {
                //znaleziono
                if (nodes[ii].Tag == obj_to_look_for)
                {
                    tree_to_select.SelectedNode = nodes[ii];
                    tree_to_select.Select();
                    parent_found = true;
                    break;
                }
                else
                {
                    tree_to_select.SelectedNode = tree_to_select.Nodes[orphans];
                    tree_to_select.Select();
                    parent_found = false;
                    nodes[ii].Expand();
                    select_tree_node_by_OBJ(nodes[ii].Nodes, obj_to_look_for, tree_to_select);
                    if (parent_found) { break; }
                    else 
                    {
                        nodes[ii].Collapse(); 
                    }
                }
            }
        }
        
        private void select_tree_node_by_OBJ(object obj_to_look_for, TreeView tree_to_look_at)
        {
            select_tree_node_by_OBJ(tree_to_look_at.Nodes, obj_to_look_for, tree_to_look_at);
        }

        /// <summary>
        /// Tag-less node, so get_node_id and get_node_text fall back to the Name and Text given
        /// here.
        /// </summary>
        private TreeNode null_object_to_new_node(string node_name, string node_id)
        {
            TreeNode tree_node = new TreeNode();

            set_node_id(tree_node, node_id);
            set_node_text(tree_node, node_name);    
            tree_node.Tag = null;

            return tree_node;
        }

        /// <summary>
        /// Node whose Name and Text come from the object and whose Tag holds it.
        /// </summary>
        private TreeNode conv_object_to_new_node(object object_to_be_converted)
        {
            TreeNode tree_node = new TreeNode();

            set_node_id(tree_node, this.get_node_id(object_to_be_converted));
            set_node_text(tree_node, this.get_node_text(object_to_be_converted));
            tree_node.Tag = object_to_be_converted;

            return tree_node;
        }

        /// <summary>
        /// Refreshes an existing node in place and keeps its children, so a placeholder that
        /// becomes a device keeps the devices already hung under it.
        /// </summary>
        private void conv_object_to_old_node(TreeNode old_node, object object_to_be_converted)
        {
            set_node_id(old_node, this.get_node_id(object_to_be_converted));
            set_node_text(old_node, this.get_node_text(object_to_be_converted));
            old_node.Tag = object_to_be_converted;
        }
        
        /// <summary>
        /// If the first search misses, it leaves the orphans node selected, and a "brak:"
        /// placeholder named parent_ID is added under it. The second search then finds either the
        /// real parent or that placeholder, so the child always gets a parent. Example: Add(dev,
        /// "2F") with no node "2F" creates "brak:2F" under orphans and puts dev under it; a later
        /// Add of the device with ID 2F takes that placeholder over.
        /// </summary>
        private void add_child_to_parent(string parent_ID, TreeNode child, TreeView tree_to_use)
        {
            select_tree_node_by_ID(parent_ID, tree_to_use);

            if (this.get_node_id(tree_to_use.SelectedNode) != parent_ID)
            {
                TreeNode placeholder = this.null_object_to_new_node("brak:" + parent_ID, parent_ID);
                tree_to_use.SelectedNode.Nodes.Add(placeholder);
            }
            
            select_tree_node_by_ID(parent_ID, tree_to_use);
            tree_to_use.SelectedNode.Nodes.Add(child);

            if (child.Tag != null)
            {
                // Device children get their type's icon; a mainboard also becomes
                // central_root_in_tree, replacing any earlier one.
                if (child.Tag is Device)
                {
                    child.ImageIndex = ((Device)child.Tag).about.icon_index;
                    child.SelectedImageIndex = ((Device)child.Tag).about.icon_index;

                    // jeżeli plyta główna, no to wpierdalamy ja pod zmienną
                    if ( ((Device)child.Tag).about.type == DevType.mainboard )
                    {
                        central_root_in_tree = child;
                    }
                }
            }
        }

        /// <summary>
        /// Adds a clone of each node, subtree included, under dest; the originals stay where they
        /// are, so callers clear or remove them separately.
        /// </summary>
        private void CloneEverySubnode(TreeNode dest, TreeNodeCollection nodes)
        {
            foreach (TreeNode tn in nodes)
            {
                TreeNode nod = (TreeNode)tn.Clone();
                dest.Nodes.Add(nod);
            }
        }
        #endregion

        #region publiczne_metody_selekcji
        /// <summary>
        /// Resets both views to just the root and orphans nodes and zeroes the count.
        /// central_root_in_tree still points at the detached node, so RouteIsCorrect rejects it
        /// until a new mainboard is added.
        /// </summary>
        public void DelAll()
        {
            tree.Nodes.Clear();
            sub_tree.Nodes.Clear();             // czyszczenie przy restarcie
            if (subtree_root_in_tree != null) { subtree_root_in_tree.Nodes.Clear(); }
            if (central_root_in_tree != null) { central_root_in_tree.Nodes.Clear(); }
            populate_main_nodes();
            DevicesNumber = 0;
        }

        /// <summary>
        /// Removes the node whose ID equals the object's ID, unless it is the root node, the
        /// orphans node or carries the PC's ID. Its children are cloned under the orphans node
        /// rather than deleted, and the count drops by one; when no such node exists, nothing
        /// changes.
        /// </summary>
        public void Del(Object obj_to_del)
        {
            var backup_node = tree.SelectedNode;
            selected_by_machine = true;

            select_tree_node_by_ID(get_node_id(obj_to_del), tree);
            if ( (get_node_id(tree.SelectedNode) == get_node_id(obj_to_del)) && 
                 (tree.SelectedNode != tree.Nodes[root]) && 
                 (tree.SelectedNode != tree.Nodes[orphans]) &&
                 (get_node_id(tree.SelectedNode) != get_node_id(PC)) 
                )
            {
                TreeNodeCollection dying_node_relatives = tree.SelectedNode.Nodes;
                tree.SelectedNode.Remove();
                
                CloneEverySubnode(tree.Nodes[orphans], dying_node_relatives);
                dying_node_relatives.Clear();
                
                DevicesNumber -= 1;
            }

            // If the removed node was the mainboard or one of its ancestors, its chain no longer
            // reaches tree's root. The sorted view then falls back to listing everything under its
            // orphans node.
            if (RouteIsCorrect(central_root_in_tree))
            {
                ChangeRoot(central_root_in_tree.Tag);
            }
            else
            {
                sub_tree.Nodes.Clear();
                replace_main_node(sub_tree, root);
                replace_main_node(sub_tree, orphans);

                CloneEverySubnode(sub_tree.Nodes[orphans], tree.Nodes[root].Nodes);
                CloneEverySubnode(sub_tree.Nodes[orphans], tree.Nodes[orphans].Nodes);
            }
            tree.ExpandAll();
            sub_tree.ExpandAll();

            // Restored while selected_by_machine is still set, so putting the user's selection
            // back raises no ObjectSelected.
            if (backup_node != null)
            {
                tree.SelectedNode = backup_node;
            }
            selected_by_machine = false;
        }

        /// <summary>
        /// If a node with the object's ID already exists, it is reused with its children, for
        /// example a "brak:" placeholder. It is counted only when it was a placeholder, so
        /// re-adding a device, changed or not, keeps the count.
        /// </summary>
        public void Add(Object obj_to_add, string parent_ID)
        {
            var backup_node = tree.SelectedNode;        
            selected_by_machine = true;

            TreeNode new_tree_dev;

            // Looks for an existing node with this object's ID, e.g. a placeholder created when a
            // child named it as its parent.
            select_tree_node_by_ID(get_node_id(obj_to_add), tree);

            //znaleziono podający obiekt, może należało do tego parenta
            if (get_node_id(tree.SelectedNode) == get_node_id(obj_to_add))
            {
                if (tree.SelectedNode.Tag == null)
                {
                    DevicesNumber += 1;
                    Trace.Debug("NXTree: Dodano oczekiwany obiekt:" + obj_to_add.ToString());
                }
                else
                {
                   Trace.Debug("NXTree: Próba ponownego dodania obiektu:" + obj_to_add.ToString());
                }
                new_tree_dev = tree.SelectedNode;
                // Detached before being hung again, so a device re-added with another parent ID
                // moves with its whole subtree.
                new_tree_dev.Remove();
                this.conv_object_to_old_node(new_tree_dev, obj_to_add);
            }
            else //to nogami przer mrówkę, bo punkt dodania okazuje się niepoprawny, zrób zdechlaka
            {
                new_tree_dev = conv_object_to_new_node(obj_to_add);
                DevicesNumber += 1;
                Trace.Debug("NXTree: Dodano nowy obiekt (numer " + DevicesNumber + "; " + obj_to_add.ToString() + ")");
            }
            // Both branches end with the node under parent_ID, or under a placeholder for it.
            add_child_to_parent(parent_ID, new_tree_dev, tree);

            // Rebuilds sub_tree after every Add. When no mainboard is reachable from the root, the
            // view shows both fixed nodes, with clones of all root and orphan branches under its
            // orphans node.
            if (RouteIsCorrect(central_root_in_tree))
            {
                ChangeRoot(central_root_in_tree.Tag);
            }
            else
            {
                sub_tree.Nodes.Clear();
                replace_main_node(sub_tree, root);
                replace_main_node(sub_tree, orphans);

                CloneEverySubnode(sub_tree.Nodes[orphans], tree.Nodes[root].Nodes);
                CloneEverySubnode(sub_tree.Nodes[orphans], tree.Nodes[orphans].Nodes);
            }
            tree.ExpandAll();
            sub_tree.ExpandAll(); // trza cały raz zeksponować.
            
            if (backup_node != null)
            {
                tree.SelectedNode = backup_node;
            }
            selected_by_machine = false;
        }

        /// <summary>
        /// Reads the view on the selected tab, since only that page's controls are Visible. No
        /// selected node, or a node without an object, returns null.
        /// </summary>
        public Object GetSelectedTreeObject()
        {
            if (tree.Visible)
            {
                return tree.SelectedNode == null ? null : tree.SelectedNode.Tag;
            }
            else if (sub_tree.Visible)
            {
                return sub_tree.SelectedNode == null ? null : sub_tree.SelectedNode.Tag;
            }
            else return null;
        }

        #endregion

        #region prywatne_metody_ruchome

        // zmienia root z punktu wyjściowego na wskazany rekurencyjnie
        // nie zmienia jednak rodzicow itp. -> korzeń sam w sobie.
        private void ChangeRootFromLevel(TreeNode sub_root, TreeNode old_level)
        {
            // Re-roots by walking upward: under sub_root it clones every sibling of old_level,
            // then a childless clone of old_level's parent, and repeats from that parent. Example:
            // PC > A > {M, B}, starting at M, gives M > {B, A > {PC's other children, PC}}.
            TreeNode old_parent = old_level.Parent;

            if (old_parent == null)
            {
                return;
            }

            foreach (TreeNode tn in old_parent.Nodes)
            {
                if (tn != old_level)
                {
                    TreeNode new_node = (TreeNode)tn.Clone();
                    sub_root.Nodes.Add(new_node);
                }
            }

            TreeNode new_node2 = (TreeNode)old_parent.Clone();
            new_node2.Nodes.Clear();
            sub_root.Nodes.Add(new_node2);
            ChangeRootFromLevel(new_node2, old_parent);
        }

        // sprawdza czy trasa na którą gdzieś zaraz wbijemy jest sprawdza.
        // sprawdza się, najpierw właściwy zestaw rodziców, a później czy root to root.
        private bool RouteIsCorrect(TreeNode node)
        {
            // Climbs to the top-level ancestor and accepts the node only if that ancestor is
            // tree's root node; null, the orphans branch and detached nodes give false.
            if (node == null)
                return false;

            for (;node.Parent != null; node = node.Parent);
            return node == tree.Nodes[root];

        }

        // drzewo główne, node tagiem obiekt, true sukces, false fail
        public bool ChangeRoot(Object obj)
        {
            // The object is found by reference in tree. The result is false, with tree's selection
            // cleared and sub_tree left empty, when the object is missing or null or sits under
            // the orphans node rather than the root.
            sub_tree.Nodes.Clear();
            select_tree_node_by_OBJ(obj, tree);

            if (!RouteIsCorrect(tree.SelectedNode))
            {
                tree.SelectedNode = null;
                return false;
            }
            
            if (tree.SelectedNode != tree.Nodes[orphans])
            {
                subtree_root_in_tree = tree.SelectedNode;   // kopia przepisana tagiem (normalnie)
                // The sorted view's root is a clone of the found node with its subtree, and index
                // 1 holds a clone of the whole orphans branch. ChangeRootFromLevel then hangs the
                // node's former ancestors and their other branches below it.
                replace_main_node(sub_tree, root, (TreeNode)tree.SelectedNode.Clone());
                replace_main_node(sub_tree, orphans, (TreeNode)tree.Nodes[orphans].Clone());

                TreeNode sub_root = sub_tree.Nodes[root];
                ChangeRootFromLevel(sub_root, tree.SelectedNode);
                return true;
            }
            else // popierdoliło się coś i nie ma object orphanów, to sobie wybitne.
            {
                tree.SelectedNode = null;
                return false;
            }
        }
        #endregion

        #region zdarzenia_lewego_knapra

        /// <summary>
        /// Raises ObjectSelected for user selections only, passing the node's object, text and ID;
        /// for Tag-less nodes the text and ID come from the node itself.
        /// </summary>
        private void _AfterSelect(TreeView t) // ~ _odpytaniu po napisie _wybranie_
        {
            if (!selected_by_machine)
                OnObjectSelected(new ObjSelectedArgs(t.SelectedNode.Tag, get_node_text(t.SelectedNode), get_node_id(t.SelectedNode)));
        }

        private void sub_tree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            _AfterSelect(sub_tree);
        }

        private void tree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            _AfterSelect(tree);
        }
        #endregion

        #region zdarzenia_chekboxa

        /// <summary>
        /// BeforeCheck fires before n.Checked changes, so !n.Checked is the state n is about to
        /// take. Each direct child is set to it, and each child's own BeforeCheck carries it
        /// further down. Returning true cancels the change, which keeps the orphans node unchecked.
        /// </summary>
        private bool _BeforeCheck(TreeNode n, TreeView t)
        {
            if (n == t.Nodes[orphans])  //ostatni element orphanów nie zaznacza się po kliknięciu
            {
                return true;
            }

            for (int ii = 0; ii < n.Nodes.Count; ii++)  // reverse
            {
                n.Nodes[ii].Checked = !n.Checked;
            }

            return false;
        }

        private void sub_tree_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
            e.Cancel = _BeforeCheck(e.Node, sub_tree);
        }

        private void tree_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
            e.Cancel = _BeforeCheck(e.Node, tree);
        }
        #endregion

        #region RMB

        /// <summary>
        /// A right-click selects the node under the pointer, then shows RMB_Menu at the cursor's
        /// screen position only for nodes with an object, so placeholders and the orphans node get
        /// no menu.
        /// </summary>
        private void _MouseDown(TreeView t, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
                return;

            TreeNode n = t.GetNodeAt(e.X,e.Y);
            if (n != null)
            {
                t.SelectedNode = n;
                if ((rmb_menu != null) && (n.Tag != null)) // n.Tag !=null ~ nie kompresuj tego
                {
                    rmb_menu.Show(Cursor.Position.X, Cursor.Position.Y);
                }
            }
        }

        private void tree_MouseDown(object sender, MouseEventArgs e)
        {
            _MouseDown(tree,e);
        }

        private void sub_tree_MouseDown(object sender, MouseEventArgs e)
        {
            _MouseDown(sub_tree,e); 
        }

        #endregion
    }
}
