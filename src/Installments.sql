-- Installments Setup: groups, their schemes, the schemes' plans and each plan's bill schedule.
-- Deleting a row deletes what hangs under it (the connection turns foreign_keys on).

CREATE TABLE IF NOT EXISTS InstallmentGroup
(
	InstallmentGroupKey		INTEGER PRIMARY KEY AUTOINCREMENT,
	GroupCode				TEXT,
	Description				TEXT,
	GroupType				INTEGER NOT NULL DEFAULT 0,
	DefaultGroupFlag		INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS InstallmentScheme
(
	InstallmentSchemeKey	INTEGER PRIMARY KEY AUTOINCREMENT,
	InstallmentGroupKey		INTEGER NOT NULL REFERENCES InstallmentGroup (InstallmentGroupKey) ON DELETE CASCADE,
	SchemeCode				TEXT,
	Description				TEXT,
	BillFrequency			INTEGER NOT NULL DEFAULT 0,
	NoOfInstallments		INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS InstallmentPlan
(
	InstallmentPlanKey		INTEGER PRIMARY KEY AUTOINCREMENT,
	InstallmentSchemeKey	INTEGER NOT NULL REFERENCES InstallmentScheme (InstallmentSchemeKey) ON DELETE CASCADE,
	PlanCode				TEXT,
	Description				TEXT,
	BillingCycle			TEXT,
	AccountClass			TEXT
);

-- IssueDate is a date as yyyy-MM-dd; installment 1 of a bill is the bill's own issue date.
CREATE TABLE IF NOT EXISTS InstallmentPlanBillSchedule
(
	InstallmentPlanBillScheduleKey	INTEGER PRIMARY KEY AUTOINCREMENT,
	InstallmentPlanKey		INTEGER NOT NULL REFERENCES InstallmentPlan (InstallmentPlanKey) ON DELETE CASCADE,
	BillSequence			INTEGER NOT NULL,
	InstallmentSequence		INTEGER NOT NULL,
	IssueDate				TEXT NOT NULL
);
