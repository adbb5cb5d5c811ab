/*
 * Extends the read-only catering return summary with three editable values: staff meals, an
 * extended-service flag and notes. These are loaded from the same data row as the summary columns.
 * Validation and change tracking are handed to AbstractAttribute helpers that work over the whole
 * object.
 */
using System;
using System.Diagnostics;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
  [DebuggerDisplay ( "CateringReturnID={cateringReturnID}, StartDate={startDate}, EndDate={endDate}, PeriodNumber={periodNumber}" )]
  public class CateringReturn : CateringReturnSummary, IValidateable
  {
    /// <summary>
    /// Cleared and refilled on every Valid() call, so it holds only the errors from the latest
    /// check.
    /// </summary>
    public ValidationErrors ValidationErrors = new ValidationErrors ();

    protected readonly IntegerAttribute cateringStaffMeals = new IntegerAttribute ( 0, 1000, InformationDomainEnum.MainApplication );
    protected readonly BoolAttribute extendedService = new BoolAttribute ( InformationDomainEnum.MainApplication ) ;
    protected readonly StringAttribute notes = new StringAttribute ( 0, 1000, InformationDomainEnum.MainApplication );

    public CateringReturn () { }

    /// <summary>
    /// Called by Server.
    /// </summary>
    public CateringReturn ( DataRow dataRow ) : base ( dataRow )
    {
      // The base constructor has already bound the summary columns from this same row, so only the
      // three columns added by this class are bound below.
      if (dataRow == null) throw new ArgumentNullException ( "dataRow" );

      SqlBinding.BindAttribute ( dataRow, "catering_staff_meals", cateringStaffMeals );
      SqlBinding.BindAttribute ( dataRow, "extended_service", extendedService );
      SqlBinding.BindAttribute ( dataRow, "notes", notes );
    }

    #region Attributes

    public IntegerAttribute CateringStaffMealsAttribute { get { return cateringStaffMeals; } }
    public BoolAttribute ExtendedServiceAttribute { get { return extendedService; } }
    public StringAttribute NotesAttribute { get { return notes; } }

    #endregion Attributes

    #region Properties

    /// <summary>
    /// These three properties have setters, while the inherited summary properties are get-only.
    /// </summary>
    public int CateringStaffMeals { get { return cateringStaffMeals.Value; } set { cateringStaffMeals.Value = value; } }
    public bool ExtendedService { get { return extendedService.Value; } set { extendedService.Value = value; } }
    public string Notes { get { return notes.Value; } set { notes.Value = value; } }

    #endregion Properties

    #region Constants

    public static readonly string ENTITY_NAME = Text.ReplaceTexts ( "Catering Return" );

    #endregion Constants

    #region IValidateable Members

    public bool Valid ()
    {
      ValidationErrors.Clear ();
      AbstractAttribute.Valid ( this, ValidationErrors );
      // True only when no attribute reported an error into the freshly cleared list.
      return ValidationErrors.Count == 0;
    }

    #endregion IValidateable Members

    #region IChangeable Members

    /// <summary>
    /// Depends only on the attributes' change flags; unlike CateringYear, there is no separate
    /// status field here that could also mark the object as changed.
    /// </summary>
    public bool Changed ()
    {
      return AbstractAttribute.Changed ( this );
    }

    public void ClearChangeFlags ()
    {
      AbstractAttribute.ClearChangeFlags ( this );
    }

    public void UndoChanges ()
    {
      AbstractAttribute.UndoChanges ( this );
    }

    #endregion IChangeable Members
  }
}
