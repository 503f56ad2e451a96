/*
 * Shows a SpectraSet as a checked, owner-drawn list and keeps both sides in step. Model events
 * (data, visibility, selection) rewrite the list items. User check and selection changes write
 * into the matching spectrum, then post a deferred notification back to the set. Renames go
 * through a command passed to the set's Do method. The listViewUpdating flag is shared by every
 * handler so that a change made by one side is not echoed back by the other.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AuxControls;
using SpectralData;

namespace Inspective
{
	public class SpectraList : UserControl
	{
		SpectraSet spectraSet;
		/// <summary>
		/// Re-entrancy guard: true while either side is being written, so each handler returns at
		/// once instead of feeding the change back.
		/// </summary>
		bool listViewUpdating = false;
		/// <summary>
		/// Set when a check or selection has been written to the model but the set has not yet been
		/// told. Several changes before the posted callback runs collapse into one notification.
		/// </summary>
		bool needToDoVisibilityChanged = false;
		bool needToDoSelectionChanged = false;

		const uint WM_USER = 0x0400;
		public const uint UWM_DOVISIBILITYCHANGED = WM_USER + 1;
		public const uint UWM_DOSELECTIONCHANGED = WM_USER + 2;
		[DllImport("user32", SetLastError = true)]
		static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

		public SpectraList()
		{
			InitializeComponent();
		}

		public SpectraSet SpectraSet
		{
			get { return spectraSet; }
			set
			{
				// The handlers leave the previous set, so it no longer drives this control.
				if (spectraSet != null)
				{
					spectraSet.DataChanged -= DataChanged;
					spectraSet.VisibilityChanged -= VisibilityChanged;
					spectraSet.SelectedSpectrumChanged -= SelectionChanged;
				}
				spectraSet = value;
				if (spectraSet == null)
					return;
				spectraSet.DataChanged += new EventHandler(DataChanged);
				spectraSet.VisibilityChanged += new EventHandler(VisibilityChanged);
				spectraSet.SelectedSpectrumChanged += new EventHandler(SelectionChanged);
			}
		}

		/// <summary>
		/// Reuses existing items by index, adds missing ones and trims the surplus, so item i
		/// always mirrors spectraSet[i].
		/// </summary>
		private void DataChanged(object sender, EventArgs e)
		{
			if (listViewUpdating)
				return;
			listViewUpdating = true;
			// A large shrink rebuilds from scratch. With 10 items and a set of 4, 10 > 8 clears
			// the list; with 7 items, the extra 3 are trimmed below instead.
			if (listView1.Items.Count > spectraSet.Count * 2)
			{
				listView1.Items.Clear();
			}
			for (int i = 0; i < spectraSet.Count; i++)
			{
				if (i < listView1.Items.Count)
				{
					listView1.Items[i].Text = spectraSet[i].Name;
					listView1.Items[i].ForeColor = spectraSet[i].Color;
					listView1.Items[i].Checked = spectraSet[i].Visible;
					listView1.Items[i].Selected = spectraSet[i].Selected;
				}
				else
				{
					ListViewItem lvi = new ListViewItem(spectraSet[i].Name);
					lvi.ForeColor = spectraSet[i].Color;
					lvi.Checked = spectraSet[i].Visible;
					lvi.Selected = spectraSet[i].Selected;
					listView1.Items.Add(lvi);
				}
			}
			// Removing at index Count drops the tail one item at a time until the lengths match.
			while (listView1.Items.Count > spectraSet.Count)
			{
				listView1.Items.RemoveAt(spectraSet.Count);
			}
			// Scrolls the selected spectrum into view once the items are in place.
			if (spectraSet.SelectedIndex >= 0)
				listView1.Items[spectraSet.SelectedIndex].EnsureVisible();
			listViewUpdating = false;
		}

		/// <summary>
		/// Only the check boxes are rewritten, so this relies on the list already holding one item
		/// per spectrum.
		/// </summary>
		private void VisibilityChanged(object sender, EventArgs e)
		{
			if (listViewUpdating)
				return;
			listViewUpdating = true;
			for (int i = 0; i < spectraSet.Count; i++)
			{
				listView1.Items[i].Checked = spectraSet[i].Visible;
			}
			listViewUpdating = false;
		}

		private void listView1_SizeChanged(object sender, EventArgs e)
		{
			listView1.Refresh();
		}

		/// <summary>
		/// The model is updated at once, but the set's notification is queued with BeginInvoke so
		/// it runs after the list finishes handling the click.
		/// </summary>
		private void listView1_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			if (listViewUpdating)
				return;
			listViewUpdating = true;
			spectraSet[e.Item.Index].Visible = e.Item.Checked;
			needToDoVisibilityChanged = true;
			BeginInvoke(new Action(() => checkDoVisibilityChanged()));
			listViewUpdating = false;
		}

		/// <summary>
		/// The first queued call does the work and clears the flag, so later queued calls for the
		/// same batch do nothing.
		/// </summary>
		void checkDoVisibilityChanged()
		{
			if (needToDoVisibilityChanged)
			{
				spectraSet.DoVisibilityChanged();
				needToDoVisibilityChanged = false;
			}
		}

		private void SelectionChanged(object sender, EventArgs e)
		{
			if (listViewUpdating)
				return;
			listViewUpdating = true;
			for (int i = 0; i < spectraSet.Count; i++)
			{
				listView1.Items[i].Selected = spectraSet[i].Selected;
			}
			listViewUpdating = false;
		}

		private void listView1_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			if (listViewUpdating)
				return;
			listViewUpdating = true;
			spectraSet[e.Item.Index].Selected = e.Item.Selected;
			needToDoSelectionChanged = true;
			BeginInvoke(new Action(() => checkDoSelectionChanged()));
			listViewUpdating = false;
		}

		/// <summary>
		/// The guard is held here as well, so the SelectionChanged event the set raises does not
		/// rewrite the list's selection while it is being reported.
		/// </summary>
		void checkDoSelectionChanged()
		{
			listViewUpdating = true;
			if (needToDoSelectionChanged)
			{
				spectraSet.DoSelectionChanged();
				needToDoSelectionChanged = false;
			}
			listViewUpdating = false;
		}

		/// <summary>
		/// A null label means the edit was cancelled. An unchanged name needs no command, and the
		/// reserved name "current spectrum" is refused. The guard keeps the model events caused by
		/// the rename from touching the list during the edit.
		/// </summary>
		private void listView1_AfterLabelEdit(object sender, LabelEditEventArgs e)
		{
			if (e.Label != null && e.Label != spectraSet[e.Item].Name)
			{
				if (e.Label == "current spectrum")
				{
					e.CancelEdit = true;
					return;
				}
				listViewUpdating = true;
				spectraSet.Do(new ChangeNameSpectrumCmd(e.Label, e.Item, spectraSet));
				listViewUpdating = false;
			}
		}


		System.Windows.Forms.ListView.SelectedIndexCollection SelectedIndices
		{
			get { return listView1.SelectedIndices; }
		}

		Brush selectionBrush = new SolidBrush(Color.FromArgb(230, 230, 230));

		/// <summary>
		/// Items are drawn by hand: a light fill for selection, the text 20 logical pixels in, and
		/// a check box at 3,3. Offsets go through LogicalToDeviceUnits, so they scale with DPI.
		/// </summary>
		private void listView1_DrawItem(object sender, DrawListViewItemEventArgs e)
		{
			var ib = e.Bounds;
			// Shrinks the fill by one pixel at the top, leaving a gap between adjacent selected
			// rows.
			ib.Y++;
			ib.Height--;
			if (e.Item.Selected)
				e.Graphics.FillRectangle(selectionBrush, ib);
			var f = listView1.Font;
			var s = e.Item.Text;
			if (s == "current spectrum")
				f = new Font(f, FontStyle.Italic);
			using (Brush textBrush = new SolidBrush(e.Item.ForeColor))
				e.Graphics.DrawString(s, f, textBrush, e.Bounds.X + this.LogicalToDeviceUnits(20), e.Bounds.Y + this.LogicalToDeviceUnits(1));
			if (s == "current spectrum")
				f.Dispose();
			var bp = new Point(e.Bounds.X + this.LogicalToDeviceUnits(3), e.Bounds.Y + this.LogicalToDeviceUnits(3));
			CheckBoxRenderer.DrawCheckBox(e.Graphics, bp, e.Item.Checked ? System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal : System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal);
		}

		private void listView1_MouseUp(object sender, MouseEventArgs e)
		{
		}


		#region Component Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only the container of designer components is disposed here. The base call disposes
			// the child controls.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		private IContainer components;

		private FlickerFreeListView listView1;
		ColumnHeader columnHeader1;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.listView1 = new AuxControls.FlickerFreeListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// listView1
			// 
			this.listView1.AutoArrange = false;
			this.listView1.CheckBoxes = true;
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.columnHeader1 });
			this.listView1.Dock = DockStyle.Fill;
			this.listView1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
			this.listView1.FullRowSelect = true;
			this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.listView1.HideVerticalScrollBar = true;
			this.listView1.LabelEdit = true;
			this.listView1.LabelWrap = false;
			this.listView1.Location = new System.Drawing.Point(0, 0);
			this.listView1.Name = "listView1";
			this.listView1.OwnerDraw = true;
			this.listView1.Size = new System.Drawing.Size(213, 385);
			this.listView1.TabIndex = 0;
			this.listView1.UseCompatibleStateImageBehavior = false;
			this.listView1.View = System.Windows.Forms.View.Details;
			this.listView1.AfterLabelEdit += new LabelEditEventHandler(listView1_AfterLabelEdit);
			this.listView1.DrawItem += new DrawListViewItemEventHandler(listView1_DrawItem);
			this.listView1.ItemChecked += new ItemCheckedEventHandler(listView1_ItemChecked);
			this.listView1.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(listView1_ItemSelectionChanged);
			this.listView1.SizeChanged += new EventHandler(listView1_SizeChanged);
			this.listView1.MouseUp += new MouseEventHandler(listView1_MouseUp);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "The Column";
			this.columnHeader1.Width = 192;
			// 
			// SpectraList
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this.listView1);
			this.Name = "SpectraList";
			this.Size = new System.Drawing.Size(213, 385);
			this.ResumeLayout(false);

		}

		#endregion
	}
}
