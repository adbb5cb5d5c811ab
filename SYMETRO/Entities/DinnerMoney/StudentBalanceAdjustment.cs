/*
 * Extends the student balance row with a meal date range, a quantity, an adjustment and the
 * resulting current balance, all bound from the same data row and all marked read-only. The base
 * constructor chain calls Populate, which runs this class's doPopulate override, so these columns
 * are read before this constructor's body runs.
 */
using System;
using System.Data;

namespace SYMETRO.Entities.DinnerMoney
{
	/// <summary>Class used to populate the grid in the Student Balance Adjustments screen.</summary>
	public class StudentBalanceAdjustment : StudentBalance
	{
		// attributes for data grid
		protected readonly DateAttribute minMealDate = new DateAttribute(InformationDomainEnum.Household);
		/// <summary>
		/// These fields are set by initializers, which run before the base constructor, so they
		/// already exist when the base calls the doPopulate override.
		/// </summary>
		protected readonly DateAttribute maxMealDate = new DateAttribute(InformationDomainEnum.Household);
		protected readonly IntegerAttribute quantity = new IntegerAttribute(InformationDomainEnum.Household);
		protected readonly DoubleAttribute adjustment = new DoubleAttribute(-999999.99, 999999.99, 2, InformationDomainEnum.Household);
		protected readonly DoubleAttribute currentBalance = new DoubleAttribute(-999999.99, 999999.99, 2, InformationDomainEnum.Household);

		/// <summary>Initializes new instance of StudentBalanceAdjustment.</summary>
		/// <exception cref="ArgumentNullException"><paramref name="dataRow"/> is <c>null</c>.</exception>
		/// <param name="dataRow">DataRow to initialize instance with.</param>
		public StudentBalanceAdjustment(DataRow dataRow)
			: base(dataRow)
		{
			// Read-only is applied after the row has been bound, since binding takes place inside
			// the base constructor.
			this.minMealDate.ReadOnly = true;
			this.maxMealDate.ReadOnly = true;
			this.quantity.ReadOnly = true;
			this.adjustment.ReadOnly = true;
			this.currentBalance.ReadOnly = true;
		}

		public DateAttribute MinMealDateAttribute
		{
			get { return this.minMealDate; }
		}
		public DateAttribute MaxMealDateAttribute
		{
			get { return this.maxMealDate; }
		}
		public IntegerAttribute QuantityAttribute
		{
			get { return this.quantity; }
		}
		public DoubleAttribute AdjustmentAttribute
		{
			get { return this.adjustment; }
		}
		public DoubleAttribute CurrentBalanceAttribute
		{
			get { return this.currentBalance; }
		}
		public DateTime MinMealDate
		{
			get { return this.minMealDate.Value; }
		}
		public DateTime MaxMealDate
		{
			get { return this.maxMealDate.Value; }
		}
		public int Quantity
		{
			get { return this.quantity.Value; }
		}
		public double Adjustment
		{
			get { return this.adjustment.Value; }
		}
		public double CurrentBalance
		{
			get { return this.currentBalance.Value; }
		}
		public string MealDateRange
		{
			get
			{
				// Only the date parts are compared, so a minimum and a maximum on the same day at
				// different times give one date, not a range.
				if (minMealDate.Value.Date == maxMealDate.Value.Date)
				{
					return minMealDate.ToString();
				}
				return minMealDate.ToString() + " - " + maxMealDate.ToString();
			}
		}


		/// <summary>Populates all instance data from a data row.</summary>
		/// <exception cref="ArgumentOutOfRangeException">If database values do not agree with attribute restrictions.</exception>
		/// <param name="dataRow">DataRow to populate attributes with.</param>
		protected override void doPopulate(DataRow dataRow)
		{
			// The base binds the person, balance and student columns first, and the five
			// adjustment columns follow.
			base.doPopulate(dataRow);

			SqlBinding.BindAttribute(dataRow, "min_meal_date", minMealDate);
			SqlBinding.BindAttribute(dataRow, "max_meal_date", maxMealDate);
			SqlBinding.BindAttribute(dataRow, "quantity", quantity);
			SqlBinding.BindAttribute(dataRow, "adjustment", adjustment);
			SqlBinding.BindAttribute(dataRow, "current_balance", currentBalance);
		}
	}
}
