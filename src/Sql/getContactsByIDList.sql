SELECT c.sc_id, c.name, c.location, c.type, c.phone
FROM sale_contact c
JOIN sale s ON s.scid = c.sc_id
WHERE s.id = ANY(@Ids)
