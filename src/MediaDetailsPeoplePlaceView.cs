/*
 * A WinForms control that lists the links from the current media to people, relationships, places,
 * citations and master sources, and lets the user add, remove, open or edit them. The presenter
 * arrives through the Presenter setter and holds the sorted link list and the selected media. The
 * view shows that list in a virtual ListView, building each row on demand in
 * lstLinks_RetrieveVirtualItem from the presenter's data. RefreshLinksList resizes the list,
 * switches the empty-state panel, selects the first row and publishes the row count. Wait swaps
 * the control between a busy state and a normal state, and the toolbar is disabled whenever the
 * data service is read-only.
 */
namespace FTM.UI.MediaModule
{
	using Microsoft.Practices.CompositeUI.EventBroker;
	using Microsoft.Practices.CompositeUI.SmartParts;
	using Microsoft.Practices.ObjectBuilder;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing;
	using System.Linq;
	using System.Windows.Forms;
	using M = FTM.Shared;
	using TaldaTor.Shared;
	using TaldaTor.Shared.CustomDataProviders;
	using TaldaTor.Shared.Data;
	using TaldaTor.Shared.Interfaces;
	using P = FTM.UI.Common;
	using System.Threading.Tasks;

	//Defines a control which provides links to people, places or sources for current media.

	[ToolboxItem(false)]
	[SmartPart()]
	public class MediaDetailsPeoplePlaceView : UserControl, IMediaDetailsPeoplePlaceView
	{
		/// <summary>
		/// Holds the component's presenter.
		/// </summary>
		private MediaDetailsPeoplePlaceViewPresenter _presenter;

		/// <summary>
		/// Initializes a new instance of the <see cref="MediaDetailsPeoplePlaceView"/> class.
		/// </summary>
		public MediaDetailsPeoplePlaceView()
		{
			// This must run first, because every later line uses controls that it creates.
			InitializeComponent();

			//Set some colors
			ToolStripProfessionalRenderer renderer = new ToolStripProfessionalRenderer(new P.BottomViewProfessionalColorTable());
			renderer.RoundedEdges = false;
			this.toolStrip.Renderer = renderer;

			//Images
			tsbAdd.Image = M::GlobalResources.rpane_links;
			tsbDetach.Image = M::GlobalResources.unlink;
			pictArrow.Image = M::GlobalResources.point_to_add_arrow;

			// The hint panel stays visible until RefreshLinksList finds at least one link.
			panelWhatToDo.Visible = true;
			
			// lstLinks_RetrieveVirtualItem looks these keys up by name, so a renamed key gives
			// IndexOfKey -1 and the row draws no icon. "place" and "place_fact" share one image,
			// as do "source" and "master_source".
			imageList.Images.Add("person_male", M::GlobalResources.person_male_small);
			imageList.Images.Add("person_female", M::GlobalResources.person_female_small);
			imageList.Images.Add("person_fact_male", M::GlobalResources.person_fact_male_small);
			imageList.Images.Add("person_fact_female", M::GlobalResources.person_fact_female_small);
			imageList.Images.Add("relationship", M::GlobalResources.relation);
			imageList.Images.Add("place", M::GlobalResources.place_small);
			imageList.Images.Add("place_fact", M::GlobalResources.place_small);
			imageList.Images.Add("source", M::GlobalResources.source_small);
			imageList.Images.Add("master_source", M::GlobalResources.source_small);

			SetDisplayColors();
		}

		/// <summary>
		/// The new selection is written straight into the presenter before the refresh starts, so
		/// the refresh reads it. The returned task is the presenter's refresh task.
		/// </summary>
		public Task UpdateMediaAsync(IList<IMedia> media)
		{
			_presenter._selectedMedia = media;
			return _presenter.RefreshLinksListAsync();
		}

		void IMediaDetailsPeoplePlaceView.PreferencesChanged(P::ProgramSettingsInfoChanged.SettingsChanged info)
		{
			// The colors are reapplied only when the Colors flag is among the changed settings.
			if ((info & P::ProgramSettingsInfoChanged.SettingsChanged.Colors) == P::ProgramSettingsInfoChanged.SettingsChanged.Colors)
			{
				SetDisplayColors();
			}

			// This line runs on every preference change, not only on color changes, so it picks up
			// a change to the read-only state.
			toolStrip.Enabled = !_presenter.DataService.IsReadOnly;
		}

		private void SetDisplayColors()
		{
			this.BackColor = M::Settings.Default.ControlLightColor;
			lstLinks.BackColor = M::Settings.Default.ControlLightLightColor;
			lblAddTaskTitle.ForeColor = M::Settings.Default.ControlTextSoft;
			lblAddLink.ForeColor = M::Settings.Default.ControlTextSoft;
		}

		#region Properties

		/// <summary>
		/// ObjectBuilder builds a new presenter and injects it through this setter.
		/// </summary>
		[CreateNew()]
		public MediaDetailsPeoplePlaceViewPresenter Presenter
		{
			set
			{
				_presenter = value;
				// The presenter receives the view before the refresh starts, so the refresh can
				// reach back into this view. The refresh is not awaited, so the setter returns
				// before it finishes.
				_presenter.View = this;
				_presenter.ForcedRefresh().Forget();
				toolStrip.Enabled = !_presenter.DataService.IsReadOnly;
			}
		}

		public int LinksCount
		{
			// This returns 0 when the presenter has no list yet.
			get { return _presenter.SortedMediaLinksList?.Count ?? 0; }
		}
		#endregion

		#region Private members

		/// <summary>
		/// The event goes out through the CAB event broker at global scope. RefreshLinksList raises
		/// it with the new row count, which is 0 when there are no links.
		/// </summary>
		[EventPublication("MediaLinksUpdateCompleted", PublicationScope.Global)]
		public event EventHandler<M::EventArgs<int>> MediaLinksUpdateCompleted;

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			SetColumnWidths();
		}

		private void SetColumnWidths()
		{
			// colFact takes the space left after colLink, the scrollbar and 4 pixels, but it is
			// never narrower than colLink. For a width of 400, colLink 150 and a 17-pixel
			// scrollbar: 400-150-17-4=229. For a width of 300 the result would be 129, so colFact
			// gets 150.
			colFact.Width = Math.Max(colLink.Width, lstLinks.Width - colLink.Width  - SystemInformation.VerticalScrollBarWidth - 4);
		}

		#region Methods

		public void SelectListItem(int index)
		{
			// An index outside the virtual range is ignored, so selecting row 0 of an empty list
			// does nothing.
			if (index >= 0 && index < lstLinks.VirtualListSize)
			{
				lstLinks.SelectedIndices.Clear();
				lstLinks.SelectedIndices.Add(index);
				lstLinks.FocusedItem = lstLinks.Items[index];
				lstLinks.EnsureVisible(index);
			}
		}

		public void RefreshLinksList()
		{

			// This is paired with the EndUpdate at the end of the method, so the list redraws once
			// after every change.
			lstLinks.BeginUpdate();
			lstLinks.Items.Clear();
			// Setting the size to zero first drops the old rows, even when the new count matches
			// the old one.
			lstLinks.VirtualListSize = 0;
			if (_presenter.SortedMediaLinksList == null || _presenter.SortedMediaLinksList.Count == 0)
			{
				panelWhatToDo.Visible = true;
			}
			else
			{
				try
				{
					lstLinks.VirtualListSize = _presenter.SortedMediaLinksList.Count;
					
				}
				catch (Exception)
				{
				}

				// A non-empty list hides the hint and selects the first row, which also enables
				// Detach through SelectedIndexChanged.
				panelWhatToDo.Visible = false;
				SelectListItem(0);
			}

			MediaLinksUpdateCompleted?.Invoke(this, new M::EventArgs<int>(lstLinks.VirtualListSize));
			// Adding a link is possible only while the presenter reports that media is present.
			tsbAdd.Enabled = _presenter.HasMedia;
			tsbDetach.Enabled = false;

			// Detach is enabled whenever any link exists. lstLinks_SelectedIndexChanged later
			// narrows it to whether a row is selected.
			if (_presenter.SortedMediaLinksList != null)
				tsbDetach.Enabled = (_presenter.SortedMediaLinksList.Count > 0);
			
			lstLinks.EndUpdate();
		}

		#endregion			   

		/// <summary>
		/// Both the toolbar drop-down item and the context-menu item are wired to this handler.
		/// </summary>
		private void tsbAddPeoplePlaceLink_Click(object sender, EventArgs e)
		{
			_presenter.LinkMediaToPersonPlace(true);
		}

		private void tsbAddSourceLink_Click(object sender, EventArgs e)
		{
			_presenter.LinkMediaToSource();
		}

		/// <summary>
		/// The toolbar button, the Unlink menu item and the Delete key all end up here. MultiSelect
		/// is off, so only the first selected index matters.
		/// </summary>
		private void tsbDetach_Click(object sender, EventArgs e)
		{
			if (lstLinks.SelectedIndices.Count > 0)
			{
				MediaLinkData? data = _presenter.SortedMediaLinksList.GetDataByIndex(lstLinks.SelectedIndices[0]);
				_presenter.DetachMediaLink(data.Value);
			}
		}

		private void lstLinks_SelectedIndexChanged(object sender, EventArgs e)
		{
			tsbDetach.Enabled = (lstLinks.SelectedIndices.Count > 0);
		}

		private void lstLinks_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
		{
			// Each row starts with two empty cells and no image. It stays blank when there is no
			// data, or when the owner type matches none of the branches below.
			ListViewItem t_lvi = new ListViewItem(new[] { "", "" }) { ImageIndex = -1 };

			// @note the 0<count check was required for new object.
			MediaLinkData? data = null;
			// This guards against a null or empty list; without it, no lookup is attempted.
			if ((_presenter.SortedMediaLinksList?.Count ?? 0) > 0)
			{
				data = _presenter.SortedMediaLinksList.GetDataByIndex(e.ItemIndex);

				// GetDataByIndex can return no value. The row then stays blank and its Tag is
				// null.
				if (data.HasValue)
				{
					#region Person
					// The branches are tested in order and the first match wins. A null OwnerType
					// matches none of them, because "?? false" turns the missing result into
					// false.
					if (data.Value.OwnerType?.IsAssignableFrom(typeof(IPerson)) ?? false)
					{
						// A null fact selects the plain person icon. A fact adds a "Type: text"
						// cell and the fact icon.
						IFact p_fact = _presenter.GetFactObject(data.Value);

						//Set person name
						t_lvi.SubItems[colLink.Index].Text = data.Value.Title;
						t_lvi.ToolTipText = t_lvi.SubItems[colLink.Index].Text;

						//Set attachedFact
						if (p_fact != null)
						{
							t_lvi.SubItems[colFact.Index].Text = string.Format("{0}: {1}", p_fact.Type.ToString(), p_fact.ToString());
							// Any sex other than Male gets the female icon.
							if (data.Value.PersonSex == Sex.Male)
								t_lvi.ImageIndex = imageList.Images.IndexOfKey("person_fact_male");
							else
								t_lvi.ImageIndex = imageList.Images.IndexOfKey("person_fact_female");
							
							// The fact text becomes a second tooltip line under the title.
							t_lvi.ToolTipText += string.Format("\n{0}", t_lvi.SubItems[colFact.Index].Text);
						}
						else
						{
							if (data.Value.PersonSex == Sex.Male)
								t_lvi.ImageIndex = imageList.Images.IndexOfKey("person_male");
							else
								t_lvi.ImageIndex = imageList.Images.IndexOfKey("person_female");
						}
					}
					#endregion Person
					#region Relationship
					else if (data.Value.OwnerType?.IsAssignableFrom(typeof(IRelationship)) ?? false)
					{
						IFact relationFact = _presenter.GetFactObject(data.Value);

						//Set relationship name
						t_lvi.SubItems[colLink.Index].Text = data.Value.Title;
						t_lvi.ToolTipText = t_lvi.SubItems[colLink.Index].Text;

						//Set attachedFact
						if (relationFact != null)
						{
							t_lvi.SubItems[colFact.Index].Text = string.Format("{0}: {1}", relationFact.Type.ToString(), relationFact.ToString());
							// Relationship rows use one icon whether or not a fact is attached.
							// The fact changes only the text and the tooltip.
							t_lvi.ImageIndex = imageList.Images.IndexOfKey("relationship");
							t_lvi.ToolTipText += string.Format("\n{0}", t_lvi.SubItems[colFact.Index].Text);
						}
						else
						{
							t_lvi.ImageIndex = imageList.Images.IndexOfKey("relationship");
						}
					}
					#endregion Relationship
					#region Place
					else if (data.Value.OwnerType?.IsAssignableFrom(typeof(IPlace)) ?? false)
					{
						IFact placeFact = _presenter.GetFactObject(data.Value);

						//Set place name
						t_lvi.SubItems[colLink.Index].Text = data.Value.Title;
						t_lvi.ToolTipText = data.Value.Title;

						//Set attachedFact
						if (placeFact != null)
						{
							// The tooltip uses the "lf" format of the fact, while the Fact column
							// uses the default ToString.
							t_lvi.ToolTipText += string.Format("\n{0}", placeFact.ToString("lf")); //This display's the facts location
							t_lvi.SubItems[colFact.Index].Text = string.Format("{0}: {1}", placeFact.Type.ToString(), placeFact.ToString());
							t_lvi.ImageIndex = imageList.Images.IndexOfKey("place_fact");
						}
						else
							t_lvi.ImageIndex = imageList.Images.IndexOfKey("place");
					}
					#endregion Place
					#region Source
					else if (data.Value.OwnerType?.IsAssignableFrom(typeof(ICitation)) ?? false)
					{
						var citation = _presenter.GetLinkedObject(data.Value) as ICitation;
						// truncate
						CitationFormatInfo ri = (CitationFormatInfo)CitationFormatInfo.Default.Clone();
						// Media-reference output is removed from the citation text shown in the
						// row.
						ri.Options &= ~RtfFormatInfo.FormatOptions.IncludeMediaRefsMask;
						// Citation rows fill only the Link column; the Fact column stays empty.
						t_lvi.SubItems[colLink.Index].Text = M::Utils.StringUtils.TruncateDisplayString(citation.ToString("FRN", ri));
						
						t_lvi.ImageIndex = imageList.Images.IndexOfKey("source");
						t_lvi.ToolTipText = t_lvi.SubItems[colLink.Index].Text;
					}
					#endregion Source
					#region MasterSource
					else if (data.Value.OwnerType?.IsAssignableFrom(typeof(IMasterSource)) ?? false)
					{
						t_lvi.SubItems[colLink.Index].Text = data.Value.Title; // master source title
						t_lvi.ImageIndex = imageList.Images.IndexOfKey("master_source");
						t_lvi.ToolTipText = t_lvi.SubItems[colLink.Index].Text;
					}
					#endregion MasterSource
				}
			}

			// The link data is stored on the row even when it is null, so other code can read it
			// from the item.
			t_lvi.Tag = data;
			e.Item = t_lvi;
		}

		/// <summary>
		/// This handler also serves the Go To menu item and the Enter key. Place links match no
		/// branch here, so opening one does nothing.
		/// </summary>
		private void lstLinks_DoubleClick(object sender, EventArgs e)
		{
			if (lstLinks.SelectedIndices.Count > 0)
			{
				MediaLinkData? data = _presenter.SortedMediaLinksList.GetDataByIndex(lstLinks.SelectedIndices[0]);

				if (data.Value.OwnerType.IsAssignableFrom(typeof(IPerson)))
				{
					IPerson linkedPerson = (IPerson)_presenter.GetLinkedObject(data.Value);
					IFact attachedFact = _presenter.GetFactObject(data.Value);
					_presenter.GotoLinkedPerson(linkedPerson, attachedFact);
				}
				else if (data.Value.OwnerType.IsAssignableFrom(typeof(IRelationship)))
				{
					IRelationship rel = (IRelationship)_presenter.GetLinkedObject(data.Value);
					// The primary person is preferred and the secondary is used otherwise. With
					// neither set, no navigation happens.
					IPerson person = (rel.Primary != null) ? rel.Primary : rel.Secondary; //Get related person
					if (person != null)
						_presenter.GotoLinkedRelationship(person, rel);
				}
				else if (data.Value.OwnerType.IsAssignableFrom(typeof(ICitation)))
				{
					ICitation linkedSourceImpl = (ICitation)_presenter.GetLinkedObject(data.Value);
					_presenter.GotoLinkedSourceCitation(linkedSourceImpl);
				}
				else if (data.Value.OwnerType.IsAssignableFrom(typeof(IMasterSource)))
				{
					IMasterSource ms = (IMasterSource)_presenter.GetLinkedObject(data.Value);
					_presenter.GotoLinkedMasterSource(ms);
				}
			}
		}

		private void lstLinks_KeyDown(object sender, KeyEventArgs e)
		{
			// The Enter key reuses the open handler; that handler ignores both of its arguments.
			if (e.KeyCode == Keys.Return)
				lstLinks_DoubleClick(this, null);
		}

		/// <summary>
		/// Action - tsbDetach_Click
		/// </summary>
		private void lstLinks_KeyUp(object sender, KeyEventArgs e)
		{
			// The Delete key reuses the detach handler with a null argument, which the handler
			// does not read.
			if (e.KeyCode == Keys.Delete)
				tsbDetach_Click(this, null);
		}

		private void lstLinks_DrawListSubItem(object sender, FTM.Shared.Controls.DrawThemedListViewSubItemEventArgs e)
		{
			Rectangle imageRect = e.Bounds;
			imageRect.Width = lstLinks.SmallImageList.ImageSize.Width;
			imageRect.Height = lstLinks.SmallImageList.ImageSize.Height;
			imageRect.X += 4;
			// With large fonts, the icon is moved 2 pixels down.
			imageRect.Y = imageRect.Y + (M::Settings.Default.LargeFonts ? 2 : 0);

			// Column 0 draws the icon followed by the item text. The other columns draw only their
			// sub-item text.
			if (e.ColumnIndex == 0)
			{
				if (e.Item.ImageIndex >= 0)
				{
					lstLinks.DrawImage(e.Graphics, imageRect, e.BackColor, lstLinks.SmallImageList.Images[e.Item.ImageIndex], e.Item.Selected);
				}

				Rectangle textRect = e.Bounds;
				// The text starts after the icon. For bounds X=0 and a 16-pixel image:
				// imageRect.X=4, so textRect.X=0+4+16=20.
				textRect.X += imageRect.X + imageRect.Width;
				textRect.Width -= 14;

				// Unfocused rows lose a further 6 pixels of text width, on top of the 14 already
				// taken.
				if ((e.State & ListViewItemStates.Focused) != ListViewItemStates.Focused)
					textRect.Width -= 6;

				lstLinks.FillRectangle(e.Graphics, textRect, e.BackColor);
				lstLinks.DrawText(e.Graphics, textRect, e.ForeColor, e.Item.Text);
			}
			else
			{
				Rectangle textRect = e.Bounds;
				textRect.X += 4;
				textRect.Width += imageRect.Width;
				textRect.Width -= SystemInformation.VerticalScrollBarWidth;

				// The whole cell is filled, but the text goes into a rectangle shifted 4 pixels
				// right and narrowed by the scrollbar width.
				lstLinks.FillRectangle(e.Graphics, e.Bounds, e.BackColor);
				lstLinks.DrawText(e.Graphics, textRect, e.ForeColor, e.SubItem.Text);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "It's ok.")]
		private void contextMenu_Opening(object sender, CancelEventArgs e)
		{
			// The texts are reset on every opening, so the plain labels show when no row is
			// selected.
			menuUnlink.Text = M::GlobalStrings.Unlink;
			menuGoto.Text = M::GlobalStrings.GoTo;

			// Unlink and both add-link items need a selected row and a writable data service.
			bool t_enabled = (lstLinks.SelectedIndices.Count > 0 && !_presenter.DataService.IsReadOnly);
			menuUnlink.Enabled = t_enabled;
			addNewLinkToPersonToolStripMenuItem.Enabled = t_enabled;
			addNewLinkToSourceToolStripMenuItem.Enabled = t_enabled;

			if (lstLinks.SelectedIndices.Count > 0)
			{
				MediaLinkData? data = _presenter.SortedMediaLinksList.GetDataByIndex(lstLinks.SelectedIndices[0]);

				menuGoto.Enabled = (lstLinks.SelectedIndices.Count > 0);

				string text = lstLinks.Items[lstLinks.SelectedIndices[0]].Text;
				// Long titles are cut to 40 characters. A 50-character title shows its first 40
				// characters followed by "...".
				text = (text.Length > 40) ? text.Substring(0, 40) + "..." : text;

				menuUnlink.Text = string.Format(M::GlobalStrings.UnlinkMediaFrom, text);
				// Citations and master sources get "open" wording; all other link types get "go
				// to" wording.
				if (data.Value.OwnerType.IsAssignableFrom(typeof(ICitation)) || data.Value.OwnerType.IsAssignableFrom(typeof(IMasterSource)))
					menuGoto.Text = string.Format(M::GlobalStrings.OpenCombined, text);
				else
					menuGoto.Text = string.Format(M::GlobalStrings.GoToDest, text);

				// The edit item is enabled only for person and relationship links, and its text
				// names which of the two it edits.
				if (data.Value.OwnerType.IsAssignableFrom(typeof(IPerson)) || data.Value.OwnerType.IsAssignableFrom(typeof(IRelationship)))
				{
					if (data.Value.OwnerType.IsAssignableFrom(typeof(IPerson)))
						menuEditPerson.Text = M::GlobalStrings.EditPerson;
					else
						menuEditPerson.Text = M::GlobalStrings.EditRelationship;

					menuEditPerson.Enabled = true;
				}
				else
				{
					menuEditPerson.Enabled = false;
				}
			}
			else
			{
				menuGoto.Enabled = false;
				menuEditPerson.Enabled = false;
				menuUnlink.Enabled = false;
				addNewLinkToPersonToolStripMenuItem.Enabled = false;
				addNewLinkToSourceToolStripMenuItem.Enabled = false;
			}
		}

		private void menuEditPerson_Click(object sender, EventArgs e)
		{
			if (lstLinks.SelectedIndices.Count > 0)
			{
				MediaLinkData? data = _presenter.SortedMediaLinksList.GetDataByIndex(lstLinks.SelectedIndices[0]);

				if (data.Value.OwnerType.IsAssignableFrom(typeof(IPerson)))
				{
					IPerson person = _presenter.GetLinkedObject(data.Value) as IPerson;
					_presenter.EditPerson(person);
				}
				else if (data.Value.OwnerType.IsAssignableFrom(typeof(IRelationship)))
				{
					IRelationship rel = _presenter.GetLinkedObject(data.Value) as IRelationship;
					_presenter.EditRelationship(rel);
				}
			}
		}

		private void tsbAdd_DropDownOpening(object sender, EventArgs e)
		{
			// Linking to a source is offered only when the data service holds at least one
			// citation.
			linkToSources.Enabled = _presenter.DataService.Citations.Count > 0;
		}

		#endregion

		#region Wait

		public void Wait(bool wait)
		{
			// Calls from other threads are sent to the UI thread through Invoke. Invoke blocks
			// until the call completes there.
			if (this.InvokeRequired)
			{
				this.Invoke(new Action<bool>(Wait), wait);
			}
			else
			{
				if (wait)
				{
					// The list is emptied on entering the wait state, so no rows are requested
					// while the data changes.
					lstLinks.VirtualListSize = 0;
				}
				ToggleControlStates(!wait);
			}
		}

		private void ToggleControlStates(bool enabled)
		{
			// The toolbar stays disabled in read-only mode even after the wait ends.
			toolStrip.Enabled = enabled && !_presenter.DataService.IsReadOnly;
			lstLinks.Enabled = enabled;

			panelWhatToDo.Enabled = enabled;
			lblAddLink.Enabled = enabled;
			pictArrow.Enabled = enabled;
			lblAddTaskTitle.Enabled = enabled;

			if (!enabled)
			{
				// The wait control is centered and then moved down by half its height. In a
				// 300x200 control with a 40x40 wait control: (130,80), then Y=100.
				Point p = new Point((this.Width / 2) - (waitControl.Width / 2), (this.Height / 2) - (waitControl.Height / 2));
				p.Y += waitControl.Height / 2;
				waitControl.Location = p;

				panelWhatToDo.Visible = true;
				waitControl.Visible = true;
				waitControl.BringToFront();
			}
			else
			{
				// Ending the wait hides the hint panel whatever the link count is.
				panelWhatToDo.Visible = false;
				waitControl.Visible = false;
				waitControl.SendToBack();
			}
		}
		#endregion

		#region Component Designer generated code

		private System.ComponentModel.IContainer components;
		private FTM.Shared.Controls.ThemedListView lstLinks;
		private System.Windows.Forms.ColumnHeader colLink;
		private System.Windows.Forms.ColumnHeader colFact;
		private FTM.Shared.Controls.ToolStripEx toolStrip;
		private System.Windows.Forms.ToolStripButton tsbDetach;
		private System.Windows.Forms.Panel panelWhatToDo;
		private System.Windows.Forms.PictureBox pictArrow;
		private System.Windows.Forms.Label lblAddLink;
		private System.Windows.Forms.ToolStripDropDownButton tsbAdd;
		private System.Windows.Forms.ToolStripMenuItem linkToPeoplePlaces;
		private System.Windows.Forms.ToolStripMenuItem linkToSources;
		private System.Windows.Forms.Label lblAddTaskTitle;
		private System.Windows.Forms.ContextMenuStrip contextMenu;
		private System.Windows.Forms.ToolStripMenuItem menuUnlink;
		private System.Windows.Forms.ToolStripMenuItem menuGoto;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.ToolStripMenuItem addNewLinkToPersonToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem addNewLinkToSourceToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem menuEditPerson;
		private FTM.Shared.Controls.WaitControl waitControl;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The presenter is disposed together with the view that holds it.
				if (_presenter != null)
					_presenter.Dispose();

				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MediaDetailsPeoplePlaceView));
			this.lstLinks = new FTM.Shared.Controls.ThemedListView();
			this.colLink = new System.Windows.Forms.ColumnHeader();
			this.colFact = new System.Windows.Forms.ColumnHeader();
			this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.addNewLinkToPersonToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.addNewLinkToSourceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.menuUnlink = new System.Windows.Forms.ToolStripMenuItem();
			this.menuEditPerson = new System.Windows.Forms.ToolStripMenuItem();
			this.menuGoto = new System.Windows.Forms.ToolStripMenuItem();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.panelWhatToDo = new System.Windows.Forms.Panel();
			this.lblAddTaskTitle = new System.Windows.Forms.Label();
			this.pictArrow = new System.Windows.Forms.PictureBox();
			this.lblAddLink = new System.Windows.Forms.Label();
			this.toolStrip = new FTM.Shared.Controls.ToolStripEx();
			this.tsbAdd = new System.Windows.Forms.ToolStripDropDownButton();
			this.linkToPeoplePlaces = new System.Windows.Forms.ToolStripMenuItem();
			this.linkToSources = new System.Windows.Forms.ToolStripMenuItem();
			this.tsbDetach = new System.Windows.Forms.ToolStripButton();
			this.waitControl = new FTM.Shared.Controls.WaitControl();
			this.contextMenu.SuspendLayout();
			this.panelWhatToDo.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictArrow)).BeginInit();
			this.toolStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// lstLinks
			// 
			resources.ApplyResources(this.lstLinks, "lstLinks");
			this.lstLinks.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lstLinks.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.colLink,
			this.colFact});
			this.lstLinks.ContextMenuStrip = this.contextMenu;
			this.lstLinks.FullRowSelect = true;
			this.lstLinks.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
			((System.Windows.Forms.ListViewGroup)(resources.GetObject("lstLinks.Groups"))),
			((System.Windows.Forms.ListViewGroup)(resources.GetObject("lstLinks.Groups1"))),
			((System.Windows.Forms.ListViewGroup)(resources.GetObject("lstLinks.Groups2")))});
			this.lstLinks.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lstLinks.HideSelection = false;
			this.lstLinks.MultiSelect = false;
			this.lstLinks.Name = "lstLinks";
			this.lstLinks.OwnerDraw = true;
			this.lstLinks.ShowItemToolTips = true;
			this.lstLinks.SmallImageList = this.imageList;
			this.lstLinks.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lstLinks.UseCompatibleStateImageBehavior = false;
			this.lstLinks.UseThemedColor = true;
			this.lstLinks.View = System.Windows.Forms.View.Details;
			this.lstLinks.VirtualMode = true;
			this.lstLinks.DrawListSubItem += new System.EventHandler<FTM.Shared.Controls.DrawThemedListViewSubItemEventArgs>(this.lstLinks_DrawListSubItem);
			this.lstLinks.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.lstLinks_RetrieveVirtualItem);
			this.lstLinks.SelectedIndexChanged += new System.EventHandler(this.lstLinks_SelectedIndexChanged);
			this.lstLinks.DoubleClick += new System.EventHandler(this.lstLinks_DoubleClick);
			this.lstLinks.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lstLinks_KeyDown);
			this.lstLinks.KeyUp += new System.Windows.Forms.KeyEventHandler(this.lstLinks_KeyUp);
			// 
			// colLink
			// 
			resources.ApplyResources(this.colLink, "colLink");
			// 
			// colFact
			// 
			resources.ApplyResources(this.colFact, "colFact");
			// 
			// contextMenu
			// 
			this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.addNewLinkToPersonToolStripMenuItem,
			this.addNewLinkToSourceToolStripMenuItem,
			this.toolStripMenuItem1,
			this.menuUnlink,
			this.menuEditPerson,
			this.menuGoto});
			this.contextMenu.Name = "contextMenu";
			resources.ApplyResources(this.contextMenu, "contextMenu");
			this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenu_Opening);
			// 
			// addNewLinkToPersonToolStripMenuItem
			// 
			this.addNewLinkToPersonToolStripMenuItem.Name = "addNewLinkToPersonToolStripMenuItem";
			resources.ApplyResources(this.addNewLinkToPersonToolStripMenuItem, "addNewLinkToPersonToolStripMenuItem");
			this.addNewLinkToPersonToolStripMenuItem.Click += new System.EventHandler(this.tsbAddPeoplePlaceLink_Click);
			// 
			// addNewLinkToSourceToolStripMenuItem
			// 
			this.addNewLinkToSourceToolStripMenuItem.Name = "addNewLinkToSourceToolStripMenuItem";
			resources.ApplyResources(this.addNewLinkToSourceToolStripMenuItem, "addNewLinkToSourceToolStripMenuItem");
			this.addNewLinkToSourceToolStripMenuItem.Click += new System.EventHandler(this.tsbAddSourceLink_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
			// 
			// menuUnlink
			// 
			this.menuUnlink.Name = "menuUnlink";
			resources.ApplyResources(this.menuUnlink, "menuUnlink");
			this.menuUnlink.Click += new System.EventHandler(this.tsbDetach_Click);
			// 
			// menuEditPerson
			// 
			this.menuEditPerson.Name = "menuEditPerson";
			resources.ApplyResources(this.menuEditPerson, "menuEditPerson");
			this.menuEditPerson.Click += new System.EventHandler(this.menuEditPerson_Click);
			// 
			// menuGoto
			// 
			this.menuGoto.Name = "menuGoto";
			resources.ApplyResources(this.menuGoto, "menuGoto");
			this.menuGoto.Click += new System.EventHandler(this.lstLinks_DoubleClick);
			// 
			// imageList
			// 
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			resources.ApplyResources(this.imageList, "imageList");
			this.imageList.TransparentColor = System.Drawing.Color.Magenta;
			// 
			// panelWhatToDo
			// 
			this.panelWhatToDo.Controls.Add(this.lblAddTaskTitle);
			this.panelWhatToDo.Controls.Add(this.pictArrow);
			this.panelWhatToDo.Controls.Add(this.lblAddLink);
			resources.ApplyResources(this.panelWhatToDo, "panelWhatToDo");
			this.panelWhatToDo.Name = "panelWhatToDo";
			// 
			// lblAddTaskTitle
			// 
			resources.ApplyResources(this.lblAddTaskTitle, "lblAddTaskTitle");
			this.lblAddTaskTitle.ForeColor = System.Drawing.Color.DarkGray;
			this.lblAddTaskTitle.Name = "lblAddTaskTitle";
			// 
			// pictArrow
			// 
			resources.ApplyResources(this.pictArrow, "pictArrow");
			this.pictArrow.Name = "pictArrow";
			this.pictArrow.TabStop = false;
			// 
			// lblAddLink
			// 
			resources.ApplyResources(this.lblAddLink, "lblAddLink");
			this.lblAddLink.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.lblAddLink.ForeColor = System.Drawing.Color.DarkGray;
			this.lblAddLink.Name = "lblAddLink";
			// 
			// toolStrip
			// 
			this.toolStrip.ClickThrough = true;
			this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.tsbAdd,
			this.tsbDetach});
			resources.ApplyResources(this.toolStrip, "toolStrip");
			this.toolStrip.Name = "toolStrip";
			this.toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
			this.toolStrip.SuppressHighlighting = false;
			this.toolStrip.TabStop = true;
			// 
			// tsbAdd
			// 
			this.tsbAdd.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.linkToPeoplePlaces,
			this.linkToSources});
			resources.ApplyResources(this.tsbAdd, "tsbAdd");
			this.tsbAdd.Name = "tsbAdd";
			this.tsbAdd.DropDownOpening += new System.EventHandler(this.tsbAdd_DropDownOpening);
			// 
			// linkToPeoplePlaces
			// 
			this.linkToPeoplePlaces.Name = "linkToPeoplePlaces";
			resources.ApplyResources(this.linkToPeoplePlaces, "linkToPeoplePlaces");
			this.linkToPeoplePlaces.Click += new System.EventHandler(this.tsbAddPeoplePlaceLink_Click);
			// 
			// linkToSources
			// 
			this.linkToSources.Name = "linkToSources";
			resources.ApplyResources(this.linkToSources, "linkToSources");
			this.linkToSources.Click += new System.EventHandler(this.tsbAddSourceLink_Click);
			// 
			// tsbDetach
			// 
			this.tsbDetach.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbDetach, "tsbDetach");
			this.tsbDetach.Name = "tsbDetach";
			this.tsbDetach.Click += new System.EventHandler(this.tsbDetach_Click);
			// 
			// waitControl
			// 
			this.waitControl.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
			this.waitControl.BackColor = System.Drawing.Color.Transparent;
			this.waitControl.CausesValidation = false;
			resources.ApplyResources(this.waitControl, "waitControl");
			this.waitControl.Name = "waitControl";
			this.waitControl.Visible = false;
			// 
			// MediaDetailsPeoplePlaceView
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this.waitControl);
			this.Controls.Add(this.panelWhatToDo);
			this.Controls.Add(this.toolStrip);
			this.Controls.Add(this.lstLinks);
			this.Name = "MediaDetailsPeoplePlaceView";
			resources.ApplyResources(this, "$this");
			this.contextMenu.ResumeLayout(false);
			this.panelWhatToDo.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictArrow)).EndInit();
			this.toolStrip.ResumeLayout(false);
			this.toolStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
