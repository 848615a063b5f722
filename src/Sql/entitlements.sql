SELECT e.msaid
FROM entitlement e
WHERE e.companyid = @companyId::int
  AND e.templateid = @reportTemplateId::int
