-- The has flags tell for the whole history which of the three values exist.
SELECT year,
       CASE WHEN bool_or(tax IS NOT NULL) OVER () THEN '1' ELSE '0' END AS hasTax,
       CASE WHEN bool_or(assesedvalue IS NOT NULL) OVER () THEN '1' ELSE '0' END AS hasAssesedValue,
       CASE WHEN bool_or(appraisedvalue IS NOT NULL) OVER () THEN '1' ELSE '0' END AS hasAppraisedValue,
       tax, taxchange AS taxChange, assesedvalue AS assesedValue, assesedvaluechange AS assesedValueChange,
       appraisedvalue AS appraisedValue, appraisedvaluechange AS appraisedValueChange
FROM tax_history
WHERE id = @id
ORDER BY year
