DELETE FROM customer_defaults WHERE customerid = @customerId;
INSERT INTO customer_defaults (customerid, termid)
SELECT DISTINCT @customerId, termid FROM unnest(@visibleIds) AS termid;
