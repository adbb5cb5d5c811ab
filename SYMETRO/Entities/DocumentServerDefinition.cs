namespace SYMETRO.Entities
{
	using System;
	using System.Data;

	/// <summary>
	/// Defines the abstract IM server configuration entity.
	/// </summary>
    public abstract class DocumentServerDefinition: IComparable, IIDEntity, IIDCodeDescriptionEntity
    {
        public enum DocumentServerState{Undefined, Unchanged,New, Updated, Deleted};

        /// <summary>
        /// Tracks what the save step has to do: insert, update, delete or nothing.
        /// </summary>
        protected DocumentServerState state;

        /// <summary>
        /// Servers are ordered by ascending priority; equal priorities compare as 0.
        /// </summary>
        public int CompareTo(object obj)
        {
            DocumentServerDefinition other = (DocumentServerDefinition)obj;
            if (this.Priority == other.Priority)
            {
                return 0;
            }
            else if (this.Priority >= other.Priority)
            {
                return 1;
            }
            else
            {
                return -1;
            }
        }
        /// <summary>
        /// Code returns the description, so a lookup by code matches the description text.
        /// </summary>
        public string Code
        {
            get {return Description;}
        }

        protected bool available = true;

        /// <summary>
        /// All attributes are created in information domain 16; priority is given a lower bound of
        /// 1.
        /// </summary>
        protected IntegerAttribute	id					= new IntegerAttribute((InformationDomainEnum)16);
        protected StringAttribute	description			= new StringAttribute(1,255,(InformationDomainEnum)16);
        protected BoolAttribute		inUse				= new BoolAttribute((InformationDomainEnum)16);
        protected IntegerAttribute	priority			= new IntegerAttribute(1,(InformationDomainEnum)16);
	
        protected DocumentServerDefinition()
        {
            InUse			= true;
            state = DocumentServerState.New;
            Priority		= 1;
        }

        protected DocumentServerDefinition(string description, int priority)
        {
            Description = description;
            Priority = priority;
            InUse = true;
            state = DocumentServerState.New;
        }

        /// <summary>
        /// A server loaded from a row starts out Unchanged.
        /// </summary>
        public DocumentServerDefinition(DataRow row)
        {
            Populate(row);
        }
		
        public virtual void Populate(DataRow dr)
        {
            SqlBinding.BindAttribute(dr,"server_id", id);
            SqlBinding.BindAttribute(dr,"description", description);
            SqlBinding.BindAttribute(dr,"in_use", inUse);
            SqlBinding.BindAttribute(dr,"priority", priority);
            state = DocumentServerState.Unchanged;
        }

        public IntegerAttribute IDAttribute
        {
            get
            {
                return id;
            }
        }
		
        public StringAttribute DescriptionAttribute
        {
            get
            {
                return description;
            }
        }
		
        public BoolAttribute InUseAttribute
        {
            get
            {
                return inUse;
            }
        }
		
        public IntegerAttribute PriorityAttribute
        {
            get
            {
                return priority;
            }
        }

        public int ID
        {
            get { return id.Value; }
            set { id.Value = value; }
        }

        public string Description
        {
            get { return description.Value; }
            set { description.Value = value; }
        }

        public bool InUse
        {
            get { return inUse.Value; }
            set { inUse.Value = value; }
        }

        public int Priority
        {
            get { return priority.Value; }
            set { priority.Value = value; }
        }

        /// <summary>
        /// Gets/sets the Availablity of this DMS for testing, etc.
        /// </summary>
        public bool Available
        {
            get { return this.available; }
            set	{ this.available = value; }
        }

        /// <summary>
        /// Returns the DocumentServerState, New, Updated, Unchanged, or Deleted
        /// </summary>
        public DocumentServerState ServerState
        { 
            get { return state; }
        }

        public void SetModified()
        {
            UpdateState();
        }
		
        /// <summary>
        /// A server that is still New stays New when modified, so it is inserted rather than
        /// updated.
        /// </summary>
        protected virtual void UpdateState()
        {
            if (DocumentServerState.New != state)
            {
                state = DocumentServerState.Updated;
            }
		}

        /// <summary>
        /// Marks entity for DELETION. Must call through  <see cref="DocumentServerManager.Update"/> to validly DELETE.
        /// </summary>
        public void Delete()
        {
			state = DocumentServerState.Deleted;
        }

        /// <summary>
        /// Returns true if the entity is marked for DELETION.
        /// </summary>
        /// <returns>true if marked for DELETION</returns>
        public bool Deleted()
        {
            return (state == DocumentServerState.Deleted);
        }

        /// <summary>
        /// Marks the entity as UNCHANGED.
        /// </summary>
        public void ClearChangeFlags()
        {
            state = DocumentServerState.Unchanged;
            AbstractAttribute.ClearChangeFlags(this);
        }

        /// <summary>
        /// Checks the validation condition of all contained <see cref="AbstractAttribute"/>s.
        /// </summary>
        /// <returns>true if validation condition true for all <see cref="AbstractAttribute"/>, otherwise false if any attribute invalid.</returns>
        public bool Valid()
        {
            return AbstractAttribute.Valid(this);
        }

        /// <summary>
        /// Checks the changed condition of all contained <see cref="AbstractAttribute"/>s.
        /// </summary>
        /// <returns>true if any <see cref="AbstractAttribute"/> has changed, otherwise false.</returns>
        public bool Changed()
        {
            return AbstractAttribute.Changed(this);
        }

        /// <summary>
        /// Sets the state to UNCHANGED and undoes all attribute changes.
        /// </summary>
        public void UndoChanges()
        {
            AbstractAttribute.UndoChanges(this);
            // The state is reset after the attributes, so a New or Deleted server also ends up
            // Unchanged.
            state = DocumentServerState.Unchanged;
        }
    }
}
