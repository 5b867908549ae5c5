// Stand-in for the outside control XmlControls.XmlTreeView, which can't be had: a TreeView that
// shows an XmlDocument and keeps it in step with label edits, deletes and drag and drop. It has
// only the members that EzCDManager's MainForm calls.
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace XmlControls
{
	public class XmlTreeView : TreeView
	{
		public delegate void XmlDocumentChangedHandler(object sender, System.EventArgs e);

		public event XmlDocumentChangedHandler XmlDocumentChanged;

		private XmlDocument activeXmlDocument;
		private bool dragDropActive;

		public string ActiveXmlDocumentFileName;
		public bool AtInsertState;
		public bool EnableDeleteNode;
		public bool EnableEditNode;
		public bool EnableInsertNode;
		public XmlNode XmlInsertionNode;
		// Selects the text that labels each element's node, relative to the element.
		public string XPathFilter;

		public XmlDocument ActiveXmlDocument
		{
			get
			{
				return activeXmlDocument;
			}
		}

		public bool DragDropActive
		{
			get
			{
				return dragDropActive;
			}
		}

		/// <summary>
		/// Shows the elements below the document element. In insert state only XmlInsertionNode,
		/// already part of the active document, is added under the node of its parent.
		/// </summary>
		public void Load(XmlDocument document)
		{
			if(AtInsertState && EnableInsertNode && XmlInsertionNode != null)
			{
				TreeNode parent = GetNodeByTag(XmlInsertionNode.ParentNode);
				AddNodes(parent == null ? Nodes : parent.Nodes, XmlInsertionNode);
				OnXmlDocumentChanged();
				return;
			}

			activeXmlDocument = document;
			BeginUpdate();
			Nodes.Clear();
			foreach(XmlNode child in document.DocumentElement.ChildNodes)
			{
				AddNodes(Nodes, child);
			}
			EndUpdate();
		}

		private void AddNodes(TreeNodeCollection nodes, XmlNode element)
		{
			if(element.NodeType != XmlNodeType.Element)
			{
				return;
			}
			XmlNode label = element.SelectSingleNode(XPathFilter);
			TreeNode node = new TreeNode(label == null ? element.Name : label.Value);
			node.Tag = element;
			nodes.Add(node);
			foreach(XmlNode child in element.ChildNodes)
			{
				AddNodes(node.Nodes, child);
			}
		}

		public TreeNode GetNodeByTag(XmlNode xmlNode)
		{
			return FindNode(Nodes, xmlNode);
		}

		private TreeNode FindNode(TreeNodeCollection nodes, XmlNode xmlNode)
		{
			foreach(TreeNode node in nodes)
			{
				TreeNode found = node.Tag == xmlNode ? node : FindNode(node.Nodes, xmlNode);
				if(found != null)
				{
					return found;
				}
			}
			return null;
		}

		public void SelectNode(TreeNode treeNode)
		{
			SelectedNode = treeNode;
			if(treeNode != null)
			{
				treeNode.EnsureVisible();
			}
		}

		public void SetNodeLabel(string label, TreeNode treeNode)
		{
			((XmlNode)treeNode.Tag).SelectSingleNode(XPathFilter).Value = label;
			treeNode.Text = label;
			OnXmlDocumentChanged();
		}

		public void DeleteNode(TreeNode treeNode)
		{
			if(!EnableDeleteNode)
			{
				return;
			}
			XmlNode element = (XmlNode)treeNode.Tag;
			element.ParentNode.RemoveChild(element);
			treeNode.Remove();
			OnXmlDocumentChanged();
		}

		protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e)
		{
			// The XML takes the new label first, so that AfterLabelEdit handlers read it there.
			if(!EnableEditNode || e.Label == null || e.Label.Length == 0)
			{
				e.CancelEdit = true;
			}
			else
			{
				SetNodeLabel(e.Label, e.Node);
			}
			base.OnAfterLabelEdit(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// A right click selects the node under the mouse, which the context menu then acts on.
			TreeNode node = GetNodeAt(e.X, e.Y);
			if(e.Button == MouseButtons.Right && node != null)
			{
				SelectedNode = node;
			}
			base.OnMouseDown(e);
		}

		protected override void OnItemDrag(ItemDragEventArgs e)
		{
			base.OnItemDrag(e);
			DoDragDrop(e.Item, DragDropEffects.Move);
		}

		protected override void OnDragOver(DragEventArgs e)
		{
			base.OnDragOver(e);
			e.Effect = e.Data.GetDataPresent(typeof(TreeNode)) ? DragDropEffects.Move : DragDropEffects.None;
		}

		protected override void OnDragDrop(DragEventArgs e)
		{
			base.OnDragDrop(e);
			TreeNode node = (TreeNode)e.Data.GetData(typeof(TreeNode));
			TreeNode target = GetNodeAt(PointToClient(new Point(e.X, e.Y)));
			// A node is never dropped onto itself or below itself.
			for(TreeNode parent = target; parent != null; parent = parent.Parent)
			{
				if(parent == node)
				{
					return;
				}
			}
			if(node == null || target == null)
			{
				return;
			}

			((XmlNode)target.Tag).AppendChild((XmlNode)node.Tag);
			dragDropActive = true;
			node.Remove();
			target.Nodes.Add(node);
			SelectedNode = node;
			dragDropActive = false;
			OnXmlDocumentChanged();
		}

		private void OnXmlDocumentChanged()
		{
			if(XmlDocumentChanged != null)
			{
				XmlDocumentChanged(this, EventArgs.Empty);
			}
		}
	}
}
