INSERT INTO usage_log (customerid, reporttemplateid, ip, propertyids, reportformat)
VALUES (@customerId, @reportTemplateId, @ip, @propertyIDs, @reportFormat)
