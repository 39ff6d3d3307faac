/*
 * Drives the modal dialog that creates or updates an installment group. SetDefaultValues puts one
 * group component into CompList, and the InitView overloads open the dialog, setting the key for
 * updates. InitialLoad loads the group, swaps in the group user control and shows the current
 * default group. On save, the group code is checked; updates also pass scheme and type checks. Add
 * or Update then runs, any other default group is unflagged and the dialog closes. Results are
 * summed with +=, and most steps run only while the sum is successful.
 */
namespace Welririx.Billing
{
	using System;
	using Welririx.Core;
	using Welririx.Core.ServerApplication;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;

	public class InstallmentsModifyGroupApplet : Welririx.UI.Web.ChildVisualApplet
	{
		/// <summary>
		/// Error codes for Results this applet raises, e.g. NULLComponent when a component lookup
		/// or creation gives null.
		/// </summary>
		public struct ResultCodesApplet
		{
			public const Int64 NULLComponent = 0;
			public const Int64 FAILEDOperation = 1;
			public const Int64 FAILEDLoad = 2;
			public const Int64 NOTFOUNDControl = 3;
		}

		#region Private/Protected/Friend Constants

		/// <summary>
		/// Monikers passed to NewComponent to create a single group, the list of groups and a list
		/// of schemes.
		/// </summary>
		private const string m_INSTALLMENTGROUPMoniker	= "Welririx.Billing.InstallmentGroup";
		private const string m_INSTALLMENTGROUPSMoniker = "Welririx.Billing.InstallmentGroupCollection";
		private const string m_INSTALLMENTSCHEMESMoniker = "Welririx.Billing.InstallmentSchemeCollection";
		
		/// <summary>
		/// ID of the container on InstallmentsModifyGroup.aspx that receives the user control named
		/// below.
		/// </summary>
		private const string m_INSTALLMENTGROUPUCC		= "UCCInstallmentGroup";
		private const string m_DEFAULTGROUPLabel		= "lblDefaultGroup";
		private const string m_INSTALLMENTGROUPUserControl = "InstallmentsGroup.ascx";
		private const string m_INSTALLMENTGROUPEditBox	= "ebInstallmentGroupName";
		/// <summary>
		/// Message IDs resolved as local strings through GetMessage; DEFAULTGROUP is used as a
		/// format string with the group code as its argument.
		/// </summary>
		private const string m_UNACCEPTABLESCHEME		= "UNACCEPTABLESCHEME";
		private const string m_INVALIDGROUP				= "INVALIDGROUP";
		private const string m_INVALIDGROUPTYPE			= "INVALIDGROUPTYPE";
		private const string m_DEFAULTGROUP				= "DEFAULTGROUP";
		private const string m_UNACCEPTABLEGROUPTYPE	= "UNACCEPTABLEGROUPTYPE";

		/// <summary>
		/// Key under which the group component is stored in CompList and fetched again.
		/// </summary>
		private const string m_INSTALLMENTGROUP			= "InstallmentGroup";
		private const string m_INSTALLMENTMODIFYGROUPPage = "InstallmentsModifyGroup.aspx";  

		// Size
		private const int m_WIDTH = 480;
		/// <summary>
		/// Width and height passed to both OpenModalWindow calls.
		/// </summary>
		private const int m_HEIGHT = 208;
		#endregion
		
		#region PageUrl
		protected override string PageUrl
		{
			get
			{
				// Resolves the dialog page against base.PagePath, e.g. a PagePath of /Billing
				// gives /Billing/InstallmentsModifyGroup.aspx.
				return (base.PagePath + "/" + m_INSTALLMENTMODIFYGROUPPage);
			}
		}
		#endregion
		
		#region SetDefaultValues
		/// <summary>
		/// Creates the group component only when the base defaults succeed. If NewComponent yields
		/// nothing that is an IInstallmentGroup, no error is added here; each method that fetches
		/// it by m_INSTALLMENTGROUP checks for null itself.
		/// </summary>
		protected override Result SetDefaultValues()
		{
			Result l_oResult = Result.Success;

			// Call base class
			l_oResult += base.SetDefaultValues ();

			if( l_oResult.IsSuccess )
			{
				// Create an Instance of the InstallmentGroup component
				IInstallmentGroup l_oInstallmentGroup = this.NewComponent(m_INSTALLMENTGROUPMoniker, this.CurrentUser) as IInstallmentGroup;
				if (l_oInstallmentGroup != null)
				{
					this.CompList.Add(l_oInstallmentGroup, m_INSTALLMENTGROUP);
				}
			}
			return l_oResult;
		}
		#endregion

		#region CleanUpStateSettings
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
		}
		#endregion

		#region InitView
		/// <summary>
		/// Create mode opens the dialog and leaves the component's key unchanged.
		/// OnSaveInstallmentGroup chooses Add when that key is not greater than
		/// NullDefault.IntDefault.
		/// </summary>
		public override Result InitView()
		{
			Result l_oResult = Result.Success;

			l_oResult += base.OpenModalWindow(this.PageUrl, m_WIDTH, m_HEIGHT, "Create Installment Group");

			return(l_oResult);
		}

		/// <summary>
		/// Update mode stores the key on the component after the window is opened, so that
		/// LoadByKey in InitialLoad reads that record. The key is set even if opening the window
		/// failed.
		/// </summary>
		public Result InitView( int p_iInstallmentGroupKey )
		{
			Result l_oResult = Result.Success;

			l_oResult += base.OpenModalWindow(this.PageUrl, m_WIDTH, m_HEIGHT, "Update Installment Group");

			IInstallmentGroup l_oInstallmentGroup = this.CompList.GetByID(m_INSTALLMENTGROUP) as IInstallmentGroup;
			if (l_oInstallmentGroup != null)
			{
				l_oInstallmentGroup.InstallmentGroupKey = p_iInstallmentGroupKey;
			}
			else
			{
				l_oResult += new Result ( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "NULL Installment Group component in InitView()." );
			}

			return l_oResult;
		}
		#endregion

		#region InitialLoad
			/// <summary>
			/// Order matters: the group is loaded before the user control is swapped in.
			/// DisplayDefaultGroup runs last because it looks up lblDefaultGroup, which belongs to
			/// that user control.
			/// </summary>
			protected override Result InitialLoad()
			{
				Result l_oResult = Result.Success;

				// The base result is not tested on its own, but it is summed into l_oResult. A
				// base failure therefore makes the IsSuccess test after LoadByKey false.
				l_oResult += base.InitialLoad();

				IInstallmentGroup l_oInstallmentGroup = this.CompList.GetByID(m_INSTALLMENTGROUP) as IInstallmentGroup;
				if (l_oInstallmentGroup != null)
				{
					l_oResult += l_oInstallmentGroup.LoadByKey();
					if (l_oResult.IsSuccess)
					{
						l_oResult += base.SwapView(m_INSTALLMENTGROUPUCC, PagePath + "/" + m_INSTALLMENTGROUPUserControl);

						if (l_oResult.IsSuccess)
						{
							l_oResult += DisplayDefaultGroup();
						}
					}
				}
				else
				{
					l_oResult += new Result ( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "NULL Installment Group component in InitialLoad()." );
				}
				return(l_oResult);
			}
		#endregion

		#region OnSaveInstallmentGroup
		/// <summary>
		/// Nothing runs unless ValidatePageControls passes, and in that case Success is returned.
		/// l_bInvalid carries a rule failure apart from Result errors: the validators show their
		/// own message and set it, which stops the save without any error Result.
		/// </summary>
		public Result OnSaveInstallmentGroup()
		{
			Result l_oResult = Result.Success;

			if ( ValidatePageControls() )
			{
				IInstallmentGroup l_oInstallmentGroup = this.CompList.GetByID(m_INSTALLMENTGROUP) as IInstallmentGroup;
				if ( l_oInstallmentGroup != null )
				{
					bool l_bInvalid = NullDefault.BoolDefault;

					l_oResult += ValidateInstallmentGroup( l_oInstallmentGroup, out l_bInvalid );
					if ( l_oResult.IsSuccess && !l_bInvalid )
					{
						// A key above NullDefault.IntDefault marks an existing group and takes the
						// update path. Any other key goes to Add.
						if ( l_oInstallmentGroup.InstallmentGroupKey > NullDefault.IntDefault )
						{
							// Only Fee groups get the scheme count check. For other types,
							// l_bInvalid keeps the false value that ValidateInstallmentGroup left
							// to reach this point.
							if ( l_oInstallmentGroup.GroupType == GroupType.Fee )
							{
								l_oResult += ValidateInstallmentScheme( l_oInstallmentGroup.InstallmentGroupKey, out l_bInvalid );
							}

							if ( l_oResult.IsSuccess && !l_bInvalid )
							{
								l_oResult += this.ValidateInstallmentGroupType( l_oInstallmentGroup, out l_bInvalid );
							}

							if ( l_oResult.IsSuccess && !l_bInvalid )
							{
								// SetDefaultGroup runs only after a successful Update, so this
								// group is stored with its flag before another group's flag is
								// cleared. The dialog then closes with "Update".
								l_oResult += l_oInstallmentGroup.Update();
								if ( l_oResult.IsSuccess && !l_bInvalid)
								{
									l_oResult += SetDefaultGroup( l_oInstallmentGroup );
									l_oResult += base.CloseModalView( true, "Update" );
								}
							}
						}
						else
						{
							// New groups follow the same order with Add. The scheme and group type
							// checks are not run on this path.
							l_oResult += l_oInstallmentGroup.Add();
							if ( l_oResult.IsSuccess && !l_bInvalid)
							{
								l_oResult += SetDefaultGroup( l_oInstallmentGroup );
								l_oResult += base.CloseModalView( true, "Save" );
							}
						}
					}
				}
				else
				{
					l_oResult += new Result ( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null Installment Group object in OnSaveInstallmentGroup()." );
				}
			}
			return(l_oResult);
		}
		#endregion

		#region DefaultClearRule
		/// <summary>
		/// Resets the component through Clear. A missing component is reported as a NULLComponent
		/// error.
		/// </summary>
		public override Result DefaultClearRule()
		{
			Result l_oResult = Result.Success;
			IInstallmentGroup l_oInstallmentGroup = this.CompList.GetByID(m_INSTALLMENTGROUP) as IInstallmentGroup;

			if( l_oInstallmentGroup != null )
			{
				l_oResult += l_oInstallmentGroup.Clear();
			}
			else
			{
				l_oResult += new Result ( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Installment Group component is null in DefaultClearRule." );
			}
			return(l_oResult);
		}
		#endregion

		#region DisplayDefaultGroup
		/// <summary>
		/// Loads every group and writes the code of the first flagged default into lblDefaultGroup
		/// through the DEFAULTGROUP format string. For example, a format "Default: {0}" with code
		/// FEE1 gives "Default: FEE1". If no group is flagged, or the count is not above
		/// NullDefault.IntDefault, the label is left as it is.
		/// </summary>
		private Result DisplayDefaultGroup()
		{
			Result l_oResult = Result.Success;

			IInstallmentGroupCollection l_oInstallmentGroupCollection = this.NewComponent(m_INSTALLMENTGROUPSMoniker, this.CurrentUser) as IInstallmentGroupCollection;
			if ( l_oInstallmentGroupCollection != null )
			{
				l_oResult += l_oInstallmentGroupCollection.Load();
				if ( l_oResult.IsSuccess && l_oInstallmentGroupCollection.Count > NullDefault.IntDefault )
				{
					foreach ( IInstallmentGroup l_oInstallmentGroup in l_oInstallmentGroupCollection )
					{
						if ( l_oInstallmentGroup.DefaultGroupFlag )
						{
							// If the label is missing, an error is added and the loop goes on.
							// Each further flagged group then adds another NOTFOUNDControl result.
							Label l_oLabel = base.FindControl( m_DEFAULTGROUPLabel ) as Label;
							if ( l_oLabel != null )
							{
								string l_sMessage = NullDefault.StringDefault;
								l_oResult += GetMessage( m_DEFAULTGROUP, out l_sMessage );
								// A failed message lookup ends the loop before the label text is
								// set.
								if ( !l_oResult.IsSuccess )
								{
									break;
								}
								l_oLabel.Text = string.Format( l_sMessage, l_oInstallmentGroup.GroupCode );
								break;
							}
							else
							{
								l_oResult += new Result ( this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "Default Group Control not found in DisplayDefaultGroup()." );
							}
						}
					}
				}
			}
			else
			{
				l_oResult += new Result ( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null Installment Group in DisplayDefaultGroup()." );
			}

			return (l_oResult);
		}
		#endregion

		#region DisplayMessage
		/// <summary>
		/// Shows the localized text in a warning box. If the lookup fails, no box opens and the
		/// error is returned.
		/// </summary>
		private Result DisplayMessage( string p_sMessageID )
		{
			Result l_oResult = Result.Success;
			string l_sMessage = NullDefault.StringDefault;

			l_oResult += GetMessage( p_sMessageID, out l_sMessage );
			if ( l_oResult.IsSuccess )
			{
				l_oResult += base.OpenMessageBox(l_sMessage, CmdShowMessageBox.MessageBoxType.Warning);
			}
			return( l_oResult );
		}
		#endregion

		#region GetMessage
		/// <summary>
		/// p_sMessage starts as NullDefault.StringDefault and is filled by LoadLocalString only
		/// when the ID's length exceeds NullDefault.IntDefault. Otherwise it is returned unchanged
		/// with Success.
		/// </summary>
		private Result GetMessage( string p_sMessageID, out string p_sMessage )
		{
			Result l_oResult = Result.Success;
			p_sMessage = NullDefault.StringDefault;

			if (p_sMessageID.Length>NullDefault.IntDefault)
			{
				l_oResult += Strings.LoadLocalString(ref p_sMessage, this, p_sMessageID);
			}
			return( l_oResult );
		}
		#endregion

		#region SetDefaultGroup
		/// <summary>
		/// Acts only when the saved group is flagged as default. It then looks for another flagged
		/// group, with a different key, in the loaded list and unflags it.
		/// </summary>
		private Result SetDefaultGroup( IInstallmentGroup p_objInstallmentGroup )
		{
			Result l_oResult = Result.Success;
			if ( p_objInstallmentGroup.DefaultGroupFlag )
			{
				IInstallmentGroupCollection l_oInstallmentGroupCollection = this.NewComponent(m_INSTALLMENTGROUPSMoniker) as IInstallmentGroupCollection;
				if ( l_oInstallmentGroupCollection != null )
				{
					l_oResult += l_oInstallmentGroupCollection.Load();
					foreach ( IInstallmentGroup l_oInstallmentGroup in l_oInstallmentGroupCollection )
					{
						if ( l_oInstallmentGroup.InstallmentGroupKey != p_objInstallmentGroup.InstallmentGroupKey && l_oInstallmentGroup.DefaultGroupFlag )
						{
							// LoadByKey runs on the list item before the flag change and Update.
							// Whether that succeeds or fails, the loop then ends, so only the
							// first other flagged group is touched; on success, Clear resets that
							// item first.
							l_oResult += l_oInstallmentGroup.LoadByKey();
							if ( l_oResult.IsSuccess )
							{
								l_oInstallmentGroup.DefaultGroupFlag = false;
								l_oResult += l_oInstallmentGroup.Update();
							}
							if ( !l_oResult.IsSuccess )
							{
								break;
							}
							l_oResult += l_oInstallmentGroup.Clear();
							break;
						}
					}
				}
				else
				{
					l_oResult += new Result ( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null Installment Groups in SetDefaultGroup()." );
				}
			}
			return( l_oResult );
		}
		#endregion

		#region ValidateInstallmentGroup
		/// <summary>
		/// Checks for a duplicate group code with GetGroupCount, called on a new component with the
		/// saved group's key and code. A group whose key equals NullDefault.IntDefault is invalid
		/// when the count exceeds NullDefault.IntDefault. Any other group is invalid only if its
		/// GroupCode is dirty, so keeping the loaded code passes. If the component can't be
		/// created, the method returns Success with p_InValid false.
		/// </summary>
		private Result ValidateInstallmentGroup( IInstallmentGroup p_objInstallmentGroup, out bool p_InValid )
		{
			Result l_oResult = Result.Success;
			p_InValid = NullDefault.BoolDefault;
			int l_iGroupCount = NullDefault.IntDefault;
			IInstallmentGroup l_objInstallmentGroupComponent = this.NewComponent(m_INSTALLMENTGROUPMoniker, this.CurrentUser) as IInstallmentGroup;
			if ( l_objInstallmentGroupComponent != null )
			{
				l_oResult += l_objInstallmentGroupComponent.GetGroupCount( p_objInstallmentGroup.InstallmentGroupKey, p_objInstallmentGroup.GroupCode , ref l_iGroupCount );
				if ( l_oResult.IsSuccess )
				{
					if ( p_objInstallmentGroup.InstallmentGroupKey == NullDefault.IntDefault )
					{
						if ( l_iGroupCount > NullDefault.IntDefault )
						{
							p_InValid = true;
						}
					}
					else if ( p_objInstallmentGroup.IsDirty( "GroupCode" ) && l_iGroupCount > NullDefault.IntDefault )
					{
						p_InValid = true;
					}
				}

				if ( l_oResult.IsSuccess )
				{
					if ( p_InValid )
					{
						string l_sMessage = NullDefault.StringDefault;
						l_oResult += GetMessage( m_INVALIDGROUP, out l_sMessage );
						if ( l_oResult.IsSuccess )
						{
							// The message is placed on the group name box and focus moves there,
							// rather than opening a message box.
							l_oResult += base.Page.AddCommand( new CmdSetValidationMsg(m_INSTALLMENTGROUPEditBox, l_sMessage));
							l_oResult += base.Page.AddCommand( new CmdSetFocus(m_INSTALLMENTGROUPEditBox));
						}
					}
				}
			}
			return( l_oResult );
		}
		#endregion

		#region ValidateInstallmentScheme
		/// <summary>
		/// Loads the schemes of the given group and rejects it when more than one exists. For
		/// example, two schemes show INVALIDGROUPTYPE, while one or none pass.
		/// </summary>
		private Result ValidateInstallmentScheme( int p_iInstallmentGroupKey, out bool p_bInValid )
		{
			Result l_oResult = Result.Success;
			p_bInValid = NullDefault.BoolDefault;
			
			IInstallmentSchemeCollection l_objInstallmentSchemeCollection = this.NewComponent(m_INSTALLMENTSCHEMESMoniker, this.CurrentUser) as IInstallmentSchemeCollection;
			if ( l_objInstallmentSchemeCollection != null )
			{
				l_objInstallmentSchemeCollection.InstallmentGroup = p_iInstallmentGroupKey;
				l_oResult += l_objInstallmentSchemeCollection.Load();
				if ( l_oResult.IsSuccess && l_objInstallmentSchemeCollection.Count > 1 )
				{
					l_oResult += DisplayMessage( m_INVALIDGROUPTYPE );
					p_bInValid = true;
				}
			}
			else
			{
				l_oResult += new Result ( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null Installment Schemes in ValidateInstallmentScheme()." );
			}

			return( l_oResult );
		}
		#endregion

		#region ValidateInstallmentGroupType
		/// <summary>
		/// Acts only when GroupType is dirty: it loads the group's schemes and stops at the first
		/// one that has installment plans. That makes the change invalid and shows
		/// UNACCEPTABLEGROUPTYPE. An unchanged type passes without loading anything.
		/// </summary>
		private Result ValidateInstallmentGroupType( IInstallmentGroup p_objInstallmentGroup, out bool p_bInValid )
		{
			Result l_oResult = Result.Success;
			p_bInValid = NullDefault.BoolDefault;
			bool l_bPlanExists = NullDefault.BoolDefault;

			// Check plans attached to schemes of this Installment group
			if ( p_objInstallmentGroup.IsDirty( "GroupType" ) )
			{
				IInstallmentSchemeCollection l_objInstallmentSchemeCollection = this.NewComponent(m_INSTALLMENTSCHEMESMoniker, this.CurrentUser) as IInstallmentSchemeCollection;
				if ( l_objInstallmentSchemeCollection != null )
				{
					l_objInstallmentSchemeCollection.InstallmentGroup = p_objInstallmentGroup.InstallmentGroupKey;
					l_oResult += l_objInstallmentSchemeCollection.Load();
					if ( l_oResult.IsSuccess )
					{
						foreach ( IInstallmentScheme l_objInstallmentScheme in l_objInstallmentSchemeCollection )
						{
							if ( l_objInstallmentScheme.InstallmentPlans.Count > NullDefault.IntDefault )
							{
								l_bPlanExists = true;
								break;
							}
						}
					}
				}
				else
				{
					l_oResult += new Result ( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null Installment Scheme Collection in ValidateInstallmentGroupType()." );
				}
			}
			if ( l_bPlanExists )
			{
				p_bInValid = true;
				l_oResult += DisplayMessage( m_UNACCEPTABLEGROUPTYPE );
			}
			return( l_oResult );
		}
		#endregion
	}
}
